// Where the cropped profile pictures of people are kept.
namespace FTM.Shared
{
    using System;
    using System.IO;
    using TaldaTor.Shared.Interfaces;

    public static class PersonProfilesUtil
    {
        /// <summary>
        /// Returns the shared profile folder under local application data or, for a given person,
        /// its subfolder named by that person's ID; a null person gives the shared folder.
        /// </summary>
        public static string GetPersonProfileFolder(IPerson person)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FamilyTree", "PersonProfiles");
            return person == null ? folder : Path.Combine(folder, person.ID.ToString());
        }
    }
}
