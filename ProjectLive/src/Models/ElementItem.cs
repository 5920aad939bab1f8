using Project_Live.Classes;

namespace Project_Live.Models
{
    /// <summary>
    /// One row of the editor's element list. elementName is the element's name made legal as a
    /// WPF Name, so it matches the Name of the element's transform box.
    /// </summary>
    public class ElementItem
    {
        public string elementName { get; set; }
        public ElemType elemType { get; set; }

        public ElementItem()
        {
        }

        public ElementItem(string elementName, ElemType elemType)
        {
            this.elementName = elementName;
            this.elemType = elemType;
        }
    }
}
