/*
 * Pairs a phone number with its PhoneType and renders it with a translated label.
 */
using Common.IXVONIX;

namespace Common.Model
{
    public class ContactNumbers
    {
        public ContactNumbers()
        {

        }

        public ContactNumbers(string number, PhoneType type)
        {
            Number = number;
            Type = type;
        }

        public string Number { get; set; }

        public PhoneType Type { get; set; }

        /// <summary>
        /// Puts the label for Phone1, Phone2 or Mobile before the number. Any other type keeps the
        /// empty label, so the result starts with a single space, e.g. " 555-0100". A null Number
        /// yields the label followed by a space.
        /// </summary>
        public string FormattedNumber
        {
            get
            {
                var typeString = string.Empty;

                switch (Type)
                {
                    case PhoneType.Phone1:
                        typeString = TranslationShared.Tel1;
                        break;
                    case PhoneType.Phone2:
                        typeString = TranslationShared.Tel2;
                        break;
                    case PhoneType.Mobile:
                        typeString = TranslationShared.Mobile;
                        break;
                }

                return typeString + " " + Number;
            }
        }
    }
}
