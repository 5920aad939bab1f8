/*
 * Pairs a PropertyType with its value kept as text; when left unset, the value is null and the
 * type is the enum's default.
 */
namespace Project_Live.Classes.Types
{
    public class elementProperty
    {
        public string PropertyValue {
            get; set;
        }
        
        public PropertyType PropertyType {
            get; set;
        }
        public elementProperty() { }

        public elementProperty(PropertyType type) {
            this.PropertyType = type;
        }

        public elementProperty(PropertyType type, string value)
        {
            this.PropertyType = type;
            this.PropertyValue = value;
        }
    }
}
