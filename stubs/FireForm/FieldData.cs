// Stands in for the missing framework: one named value to draw in a template's field.
namespace FireFormInterfaces
{
    public class FieldData
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public FieldData Clone()
        {
            return new FieldData { Name = Name, Value = Value };
        }
    }
}
