/// <summary>
/// Attribute carrying one arbitrary object, fixed at construction and exposed read-only through
/// Value.
/// </summary>
public class Category : System.Attribute
{
    public Category(object value)
    {
        this._value = value;
    }
    
    public object Value
    {
        get
        {
            return this._value;
        }
    }
    
    private readonly object _value;
}
