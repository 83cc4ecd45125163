// Helpers of the story editor: fact hashes and layout control items.
using System;
using System.Security.Cryptography;
using System.Text;
using SharedFTMSecure;
using TaldaTor.Shared.Interfaces;

namespace FTM.Shared.Controls.FullTextEditor
{
    public enum SmartStoryControlType
    {
        End,
        List
    }

    public class SmartStoryControlObject
    {
        public SmartStoryControlType TypeOfControl { get; set; }
        public object ControlParameters { get; set; }
    }

    public static class SmartStoryTextFieldHelper
    {
        /// <summary>
        /// A null fact gives an empty string. Otherwise ID, Date, Place and Text are joined with
        /// "|", with a null Date or Place becoming an empty field. The UTF-8 bytes are hashed with
        /// SHA-1, with SHA-256, or for any other standard with SHA-512. The result is upper-case
        /// hex with no dashes; SHA-256, for example, gives 64 characters.
        /// </summary>
        public static string GetFactHash(IFact fact, HashStandard standard)
        {
            if (fact == null)
                return string.Empty;
            string text = string.Join("|", fact.ID.ToString(), fact.Date?.ToString(), fact.Place?.ToString(), fact.Text);
            using (HashAlgorithm algorithm = standard == HashStandard.SHA1 ? SHA1.Create() : standard == HashStandard.SHA256 ? (HashAlgorithm)SHA256.Create() : SHA512.Create())
            {
                return BitConverter.ToString(algorithm.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
            }
        }
    }
}
