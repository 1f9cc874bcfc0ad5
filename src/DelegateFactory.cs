using System;
using System.Linq;
using System.Linq.Expressions;
using LuaInterface;

/// <summary>
/// Builds C# delegates that call Lua functions (tolua's DelegateFactory): the delegate passes its
/// arguments to the Lua function and ignores what it returns.
/// </summary>
public static class DelegateFactory
{
	public static Delegate CreateDelegate(Type t, LuaFunction func = null)
	{
		if (func == null) {
			return null;
		}
		ParameterExpression[] ps = t.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
		Expression args = Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object))));
		Expression call = Expression.Call(Expression.Constant(func), typeof(LuaFunction).GetMethod("Call"), args);
		return Expression.Lambda(t, call, ps).Compile();
	}
}
