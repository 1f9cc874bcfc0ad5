/// <summary>
/// 对象池测试元素
/// </summary>
public class TestObjectClass {
}
