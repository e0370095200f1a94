/*
 * Selection filter naming the document object type to list and whether only open documents should
 * appear.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ChooseFromListDocumentParameter
    {
        public DocumentObjectType ObjectType { get; set; }
        public bool OnlyOpen { get; set; }

        public ChooseFromListDocumentParameter(DocumentObjectType objectType, bool onlyOpen)
        {
            ObjectType = objectType;
            OnlyOpen = onlyOpen;
        }
    }
}
