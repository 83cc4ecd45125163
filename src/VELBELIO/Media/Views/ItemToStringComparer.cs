/*
 * Orders media links by a text key from each link's owner: a person's family name, or the whole
 * name when the family name is null, else the owner's own text form.
 */
using VELBELIO.Shared;
using MyFamily.Shared.Interfaces;
using System.Collections.Generic;

namespace VELBELIO.Media.Views
{
    class ItemToStringComparer : IComparer<MediaLink>
    {
        public ItemToStringComparer()
        {
        }
        public int Compare(MediaLink x, MediaLink y)
        {
            string s1 = string.Empty;
            string s2 = string.Empty;
            // Both links and their owners must be non-null, or a NullReferenceException is thrown.
            if (x.Owner is IPerson)
	        {
                if((x.Owner as IPerson).Name.FamilyName!=null)
                    s1 = (x.Owner as IPerson).Name.FamilyName.ToString();
                else
                    s1 = (x.Owner as IPerson).Name.ToString();
	        }
            else
                s1 = x.Owner.ToString();


            if (y.Owner is IPerson)
            {
                if ((y.Owner as IPerson).Name.FamilyName != null)
                    s2 = (y.Owner as IPerson).Name.FamilyName.ToString();
                else
                    s2 = (y.Owner as IPerson).Name.ToString();
            }
            else
                s2 = y.Owner.ToString();

            // CompareTo uses the current culture, so the order can differ between cultures.
            return s1.CompareTo(s2);
        }
    }
}
