// Stand-in for the CoDIA framework: CoDIA.Extension.EDDDataTypes.ListItem (members the parts call).

namespace CoDIA.Extension.EDDDataTypes.ListItem
{
    /// <summary>
    /// An item of an EDD menu list.
    /// </summary>
    public class MenuListItem
    {
        public MenuListItem()
        {
            Validity = true;
        }

        public string Label
        {
            get; set;
        }

        /// <summary>
        /// Whether the item is valid (shown).
        /// </summary>
        public bool Validity
        {
            get; set;
        }
    }
}
