/*
 * Holds a named message with an optional body and type. The name is fixed at construction, while
 * body and type stay settable. ToString prints all three, writing null for a missing body or type.
 */
using System;

public class Message : IMessage
{

	private string m_name;
	private string m_type;
	private object m_body;
	/// <summary>
	/// The shorter constructors chain to the three-argument one, passing null for the omitted
	/// parts.
	/// </summary>
	public Message(string name) : this (name, null, null)
	{

	}
	public Message (string name, object body) : this (name, body, null) 
	{

	}
	public Message (string name, object body, string type)
	{
		m_name = name;
		m_body = body;
		m_type = type;

	}
	public override string ToString ()
	{
		string outstr = "Notification Name: " + Name;
		outstr += "\nBody:" + ((Body == null) ? "null" : Body.ToString ());
		outstr += "\nType:" + ((Type == null) ? "null" : Type);
		return outstr;
	}
	#region IMessage Members

	public virtual string Name {
		get {
			return m_name;
		}
	}
	public virtual object Body {
		get {
			return this.m_body;
		}
		set {
			this.m_body = value;
		}
	}
	public virtual string Type {
		get {
			return m_type;
		}
		set {
			m_type = value;
		}
	}
	#endregion

}
