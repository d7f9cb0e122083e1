/// <summary>
/// A popup panel with one instance; the same instance as UISingletonScreen&lt;T&gt;.Instance.
/// </summary>
public class SingletonUIPanel<T> : UISingletonScreen<T> where T : class
{
}
