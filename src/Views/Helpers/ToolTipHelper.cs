/*
 * Builds the tooltip text for a media item. It starts with the item's own text; for owned media it
 * then adds a caption and the name of whatever the media is linked to, chosen by the owner's type.
 * The text is cut to a maximum length and then broken at spaces into lines of about 60 characters.
 * A null media gives an empty string.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using FTM.Shared;
using TaldaTor.Shared;
using TaldaTor.Shared.Data;
using TaldaTor.Shared.Interfaces;

namespace FTM.Media.Views.Helpers
{
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
    internal class ToolTipHelper
    {
        #region Constants

        private const string FactSeparater = ": ";
        private const string RelationSeparater = " & ";
        private const string ToolTipToLong = "...";
        /// <summary>
        /// The cap applies before wrapping. A cut tooltip is 9000 characters plus the "..." marker,
        /// and the line breaks inserted afterwards come on top of that.
        /// </summary>
        private const int MaxToolTipLength = 9000; // Maximum toolTip length is about 10000 Chars.
        #endregion

        internal static string GenerateToolTip(IMedia media)
        {
            string result = String.Empty;

            if (media != null)
            {
                StringBuilder sb = new StringBuilder(media.ToString());
                // Media that is not IOwned gets only its own text. Owned media whose owner matches
                // none of the types below still gets the two line breaks, but no caption.
                if (media is IOwned)
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(Environment.NewLine);

                    //// Name part
                    if ((media as IOwned).Owner is IPerson)
                    {
                        //// Media gallery for person
                        IPerson person = (media as IOwned).Owner as IPerson;
                        sb.Append(GlobalStrings.LinkedViaPerson);
                        sb.Append(Environment.NewLine);
                        sb.Append(person.Name.ToString());
                    }
                    else if ((media as IOwned).Owner is IRelationship)
                    {
                        //// Media gallery for primary (+ secondary) person
                        IRelationship relationship = (media as IOwned).Owner as IRelationship;
                        IPerson primary = relationship.Primary;
                        IPerson secondary = relationship.Secondary;
                        sb.Append(GlobalStrings.LinkedViaRelationship);
                        sb.Append(Environment.NewLine);
                        // Either side of the relationship may be missing; the " & " separator is
                        // written only when both names are present.
                        if (primary != null)
                        {
                            sb.Append(primary.Name.ToString());
                        }

                        if (secondary != null)
                        {
                            if (primary != null)
                            {
                                sb.Append(RelationSeparater);
                            }

                            sb.Append(secondary.Name.ToString());
                        }
                    }
                    else if ((media as IOwned).Owner is IPlace)
                    {
                        //// Media gallery for specific place
                        IPlace place = (media as IOwned).Owner as IPlace;
                        sb.Append(GlobalStrings.LinkedViaPlace);
                        sb.Append(Environment.NewLine);
                        sb.Append(place.Name.ToString());
                    }
                    else if ((media as IOwned).Owner is IFact)
                    {
                        //// Fact (event) part
                        IFact fact = (media as IOwned).Owner as IFact;
                        // The fact's owner decides the caption. A fact owned by anything other
                        // than a person, relationship or place adds nothing after the line breaks.
                        if ((fact as IOwned).Owner is IPerson)
                        {
                            //// Media gallery for an event on a person, i.e. Event
                            sb.Append(GlobalStrings.LinkedViaPersonFact);
                            sb.Append(Environment.NewLine);
                            sb.Append(fact.Type.ToString());
                            sb.Append(FactSeparater);
                            sb.Append(fact.ToString());
                        }

                        if ((fact as IOwned).Owner is IRelationship)
                        {
                            //// Media gallery for an event on primary and secondary person, i.e. Events on relationship, like marriage, divorce
                            sb.Append(GlobalStrings.LinkedViaPersonSharedFact);
                            sb.Append(Environment.NewLine);
                            sb.Append(fact.Type.ToString());
                            sb.Append(FactSeparater);
                            sb.Append(fact.ToString());
                        }
                        else if ((fact as IOwned).Owner is IPlace)
                        {
                            //// Media gallery for an event on a specific place
                            sb.Append(GlobalStrings.LinkedViaPlaceFact);
                            sb.Append(Environment.NewLine);
                            sb.Append(fact.Type.ToString());
                            sb.Append(FactSeparater);
                            sb.Append(fact.ToString());
                        }
                    }
                    else if ((media as IOwned).Owner is ICitation)
                    {
                        //// Citation part (for source)
                        IFormattableEx citation = (media as IOwned).Owner as ICitation;
                        // The default format info is cloned so that clearing the Superscript
                        // option affects only this tooltip, not the shared default.
                        CitationFormatInfo formatInfo = ((CitationFormatInfo)CitationFormatInfo.Default.Clone());
                        formatInfo.Options &= ~RtfFormatInfo.FormatOptions.Superscript;
                        sb.Append(GlobalStrings.LinkedViaCitation);
                        sb.Append(Environment.NewLine);
                        sb.Append(citation.ToString(formatInfo));
                    }
                    else if ((media as IOwned).Owner is IMasterSource)
                    {
                        //// Media gallery for specific master source
                        IMasterSource master = (media as IOwned).Owner as IMasterSource;

                        sb.Append(GlobalStrings.LinkedViaMasterSource);
                        sb.Append(Environment.NewLine);
                        sb.Append(master.ToString());
                    }
                }

                // For example, a 9500-character text is cut to 9000 characters and then ends with
                // "...".
                if (sb.Length > MaxToolTipLength)
                {
                    sb.Length = MaxToolTipLength;
                    sb.Append(ToolTipToLong);
                }

                result = ChangeTooltipToMultiline(sb.ToString());
            }

            return result;
        }

        private static string ChangeTooltipToMultiline(string tooltip)
        {
            string result = tooltip;
            if (!string.IsNullOrEmpty(tooltip))
            {
                // The limit of 60 counts the space appended after each word.
                int currentLineLength = 60;
                if (tooltip.Length > currentLineLength)
                {
                    // Splitting only on spaces leaves any existing line breaks inside the words.
                    // Text of 60 characters or fewer, or text with no space, is returned
                    // unchanged.
                    string[] tokens = tooltip.Split(new[] { ' ' });
                    if (tokens.Length > 1)
                    {
                        int currLine = 0;

                        result = "";

                        for (int i = 0; i < tokens.Length; i++)
                        {
                            // currLine marks where the current line starts, so result.Length -
                            // currLine is that line's length so far, trailing space included. With
                            // 56 characters on the line, a 4-letter word still fits (60), while a
                            // 5-letter word (61) starts a new line.
                            if ((result.Length - currLine) + tokens[i].Length <= currentLineLength)
                            {
                                result = result + tokens[i] + " ";
                                continue;
                            }

                            // A bare "\n", not Environment.NewLine, is inserted before the word
                            // that would overflow, and that word then opens the new line.
                            result = result + "\n";
                            currLine = result.Length;

                            result = result + tokens[i] + " ";
                        }
                    }
                }
            }

            return result;
        }
    }
}
