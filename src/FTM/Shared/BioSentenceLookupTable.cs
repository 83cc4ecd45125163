/*
 * Maps a fact type to a sentence template with placeholders such as {person}, {date} and {place}.
 * Outer braces wrap a placeholder together with its leading text. The sex argument is not used,
 * and unlisted fact types get a generic sentence.
 */
namespace FTM.Shared
{
    public class BioSentenceFormatInfo : PersonFormatUtilities.CustomFactSentenceFormatInfo
    {
    }

    public static class BioSentenceLookupTable
    {
        public static string LookupSentence(Sex sex, FactTypeID type)
        {
            switch (type)
            {
                case FactTypeID.Birth: return "{person} was born{ {date}}{ in {place}}.";
                case FactTypeID.Death: return "{person} died{ {date}}{ in {place}}.";
                case FactTypeID.Burial: return "{person} was buried{ {date}}{ in {place}}.";
                case FactTypeID.Marriage: return "{person} married{ {spouse}}{ {date}}{ in {place}}.";
                default: return "{person}: {text}{ {date}}{ in {place}}.";
            }
        }
    }
}
