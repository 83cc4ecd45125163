/*
 * Builds a person's biography as an ordered list of FormattableDataObject pieces: plain text runs
 * mixed with InsertableDataItem references to facts, parents, siblings, ages and historical
 * weather, plus list control markers. GetPersonBioArray drives the work in three parts: a
 * genealogical summary (birth or name, parentage, siblings, death, marriages), then a life story
 * of the remaining public facts, then child lists for each relationship. Each sentence comes from
 * formatting a fact or relationship into a string. GetFormattableDataObjectsFromFact then cuts
 * that string at the element offsets into text and item pieces. A PersonTokenContext moves from
 * Root to Relative once the person has been introduced, and later sentences are formatted in that
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MyFamily.Shared.Interfaces;
using MyFamily.Shared;
using FTM.UI.Common;
using FTM.Shared;
using System.Windows;
using TXTextControl;
using FTM.Shared.Controls.FullTextEditor;
using FTM.Data;
using FTM.Shared.PersonFormatUtilities;
using MyFamily.Shared.Extensions;

namespace FTM.Media.Views
{
    internal static class PersonBiographyHelper
    {
        /// <summary>
        /// Joins the three parts in reading order. includeChildren is used only here; the summary
        /// receives the other flags.
        /// </summary>
        internal static FormattableDataObject[] GetPersonBioArray(IPerson person, bool includeParentage, bool includeSiblings, bool includeSpouse, bool includeAllSpouses, bool includeChildren, bool includeHistoricalWeather)
        {
            List<FormattableDataObject> retVal = new List<FormattableDataObject>();

            var genealogyObjects = GenerateGenealogicalSummary(person, includeParentage, includeSiblings, includeSpouse, includeAllSpouses, includeHistoricalWeather);
            retVal.AddRange(genealogyObjects);

            // Life story facts follow the summary; GenerateLifeStory adds its own "\n\n" break
            // only when it has at least one fact to narrate.
            var lifeStoryObjects = GenerateLifeStory(person, new List<IFact>(), includeHistoricalWeather);
            retVal.AddRange(lifeStoryObjects);

            if (includeChildren)
            {
                // Children of the preferred relationship come first. GetChildren returns the
                // relationship sentence even when there are no children, so the "\n\n" break is
                // added whenever a preferred relationship exists and is left out when it is null.
                IRelationship preferredSpouseRelationship = person.GetPreferredRelationship();
                List<FormattableDataObject> childObjects = GetChildren(person, preferredSpouseRelationship, includeHistoricalWeather).ToList();
                if (childObjects.Any())
                {
                    childObjects.Insert(0, new FormattableDataObject("\n\n"));
                }

                // With all spouses, the children of every other relationship follow, each block
                // led by its own newline.
                if (includeAllSpouses)
                {
                    childObjects.AddRange(GenerateOtherSpouseChildList(person, includeHistoricalWeather));
                }

                retVal.AddRange(childObjects);
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Create data pieces and insertable items and on and on and on and . . . . . you get the picture. 
        /// </summary>
        /// <param name="person">The person we're generating a bio for</param>
        private static IEnumerable<FormattableDataObject> GenerateGenealogicalSummary(IPerson person, bool includeParentage, bool includeSiblings, bool includeSpouse, bool includeAllSpouses, bool includeHistoricalWeather)
        {
            List<FormattableDataObject> retVal = new List<FormattableDataObject>();

            // Starts as Root and switches to Relative once a sentence naming the person has been
            // emitted; the value is then handed to the death and marriage formatters.
            PersonTokenContext ptContext = PersonTokenContext.Root;
            // Falls back to the preferred name fact when there is no preferred birth fact, so the
            // summary can still open with the name. A private fact suppresses the whole opening
            // block, including siblings.
            IFact birthFact = person.Facts.GetPreferred(FactTypeID.Birth) ?? person.Facts.GetPreferred(FactTypeID.Name);

            if (birthFact != null && !birthFact.IsPrivate)
            {
                if (birthFact.Type.ID == FactTypeID.Birth)
                {
                    // The birth sentence itself names the person, so the context is Relative for
                    // every later sentence.
                    ptContext = PersonTokenContext.Relative;
                    CustomFactSentenceFormatInfo bioFormatProvider = new CustomFactSentenceFormatInfo { RootPerson = person };
                    string str = birthFact.ToString(
                        birthFact.Type.SentenceFormat, bioFormatProvider);

                    // FormattedElements is read from the same provider right after ToString and
                    // passed together with str to the splitter.
                    List<FormattableDataObject> components = GetFormattableDataObjectsFromFact(person, birthFact, str, bioFormatProvider.FormattedElements, includeHistoricalWeather);
                    // Parentage is spliced in just before the last piece, which is the trailing
                    // literal (often ".") when text follows the last element; with weather on, the
                    // weather item is last, so the offset is 2. Example: [name, " was born in ",
                    // date, "."] becomes [name, " was born in ", date, AsThe, parents item, Of,
                    // parent names, "."]. Math.Max keeps the index at 0 for very short lists.
                    retVal.AddRange(components);

                    //  Parents
                    if (includeParentage) retVal.InsertRange(Math.Max(retVal.Count - (includeHistoricalWeather ? 2 : 1), 0), GetParentage(person, true, false));
                }
                else if (person.GetPreferredParents() != null)
                {
                    // No birth fact, but a name fact and preferred parents: emits a standalone
                    // sentence of the name, the parentage and a period. Without parents the name
                    // is not emitted and the context stays Root.
                    ptContext = PersonTokenContext.Relative;

                    var insertableDataItem = GetDataItem(birthFact, FormattedElementType.Person, false);
                    retVal.Add(new FormattableDataObject(insertableDataItem));

                    //  Parents
                    if (includeParentage) retVal.AddRange(GetParentage(person, true, false));

                    retVal.Add(new FormattableDataObject("."));
                }

                //  Siblings
                if (includeSiblings)
                {
                    // GetSiblings returns all children of the preferred parents, the person
                    // included, or null when there are none; GetSiblingObjects needs more than one
                    // entry to write anything.
                    IEnumerable<IPerson> siblings = GetSiblings(person.GetPreferredParents());

                    if (siblings != null && siblings.Count() > 0)
                    {
                        ptContext = PersonTokenContext.Relative;
                        retVal.AddRange(GetSiblingObjects(person, siblings, false));
                    }
                }
            }

            IFact deathFact = person.Facts.GetPreferred(FactTypeID.Death);
            // The death sentence uses the current context, which is still Root if nothing has
            // introduced the person yet.
            if (deathFact != null && !deathFact.IsPrivate)
            {
                CustomFactSentenceFormatInfo deathFactProvider = new CustomFactSentenceFormatInfo { PersonTokenContext = ptContext, RootPerson = person };
                string str = deathFact.ToString(deathFact.Type.SentenceFormat, deathFactProvider);
                List<FormattableDataObject> components = GetFormattableDataObjectsFromFact(person, deathFact, str, deathFactProvider.FormattedElements, includeHistoricalWeather);
                retVal.AddRange(components);
            }

            if (includeAllSpouses)
            {
                // Every relationship with a preferred marriage fact gets a sentence, ordered by
                // relationshipComparer; relationships without one are skipped. Privacy of the
                // marriage fact is handled inside FormatMarriageFact.
                List<IRelationship> marriages = person.GetRelationships(false).ToList();
                marriages.Sort(relationshipComparer);
                foreach (IRelationship marriage in marriages)
                {
                    IFact marriageFact = GetFamilyFact(marriage);
                    if (marriageFact != null)
                    {
                        retVal.AddRange(FormatMarriageFact(person, marriageFact, ptContext, includeHistoricalWeather));
                    }
                }
            }

            // Describes only the preferred relationship, and is skipped when includeAllSpouses has
            // already covered every marriage.
            if (includeSpouse && !includeAllSpouses)
            {
                //  Spouse
                IRelationship marriage = person.GetPreferredRelationship();
                if (marriage != null)
                {
                    IFact marriageFact = GetFamilyFact(marriage);
                    if (marriageFact != null)
                    {
                        retVal.AddRange(FormatMarriageFact(person, marriageFact, ptContext, includeHistoricalWeather));
                    }
                }



            }

            return retVal;
        }

        private static IEnumerable<FormattableDataObject> GenerateLifeStory(IPerson person, List <IFact> list, bool includeHistoricalWeather)
        {
            List<FormattableDataObject> retVal = new List<FormattableDataObject>();

            // Facts of these types never appear in the life story; birth, death, marriage and name
            // are handled by the summary.
            List<FactTypeID> vitalFactList = new List<FactTypeID> { FactTypeID.Name, FactTypeID.Age, FactTypeID.Birth, FactTypeID.Death, FactTypeID.Marriage };

            if (person != null)
            {
                var facts = person.Facts.GetAll()
                    .Where(f => !vitalFactList.Contains(f.Type.ID) && !f.IsPrivate).OrderBy(f => f.Date);
                // With no remaining facts, returns empty, without the paragraph break.
                if (facts.Count() == 0)
                {
                    return retVal;
                }

                List<IFact> formattableFacts = facts.ToList();

                retVal.Add(new FormattableDataObject("\n\n"));

                CustomFactSentenceFormatInfo formatProvider = new CustomFactSentenceFormatInfo();
                formatProvider.RootPerson = person;
                // The ChronologicalFactComparer sort sets the final order; the earlier OrderBy by
                // date only sets the order the list starts from.
                ChronologicalFactComparer sorter = new ChronologicalFactComparer();
                formattableFacts.Sort(sorter);
                // One provider is reused for all facts. The first non-empty sentence uses the
                // provider's initial context and every later one uses Relative; empty sentences
                // are skipped and leave the context unchanged.
                foreach (IFact fact in formattableFacts)
                {
                    string str = fact.ToString(fact.Type.SentenceFormat, formatProvider);
                    if (!string.IsNullOrEmpty(str))
                    {
                        retVal.AddRange(GetFormattableDataObjectsFromFact(person, fact, str, formatProvider.FormattedElements, includeHistoricalWeather));
                        formatProvider.PersonTokenContext = PersonTokenContext.Relative;
                    }
                }
            }

            return retVal;
        }

        private static IEnumerable<FormattableDataObject> GenerateOtherSpouseChildList(IPerson person, bool includeHistoricalWeather)
        {
            List<FormattableDataObject> retVal = new List<FormattableDataObject>();

            IRelationship preferredSpouseRelationship = person.GetPreferredRelationship();

            List<IRelationship> marriages = person.GetRelationships(false).ToList();
            marriages.Sort(relationshipComparer);
            foreach (IRelationship marriage in marriages)
            {
                // Reference comparison; when there is no preferred relationship, every
                // relationship is listed here. A block gets its leading newline only when
                // GetChildren produced pieces, which it does for any non-null relationship.
                if (marriage != preferredSpouseRelationship)
                {
                    IEnumerable<FormattableDataObject> childObjects = GetChildren(person, marriage, includeHistoricalWeather);
                    if (childObjects.Count() > 0)
                    {
                        retVal.Add(new FormattableDataObject("\n"));
                        retVal.AddRange(childObjects);
                    }
                }

            }

            return retVal;
        }

        private static IEnumerable<FormattableDataObject> GetChildren(IPerson person, IRelationship marriageRelationship, bool includeHistoricalWeather)
        {
            List<FormattableDataObject> retVal = new List<FormattableDataObject>();
            

            if (marriageRelationship != null)
            {
                Dictionary<FormattedElementType, string> elementValues = new Dictionary<FormattedElementType, string>();
                var children = marriageRelationship.GetChildren(true);

                RelationshipFormatInfo formatInfo = new RelationshipFormatInfo();
                // Formats the relationship itself with "G". The person and spouse names are then
                // located in that string by ExtractElementsFromString, which yields the element
                // offsets used to split it.
                string str = formatInfo.Format("G", marriageRelationship, formatInfo);
                // The spouse is whichever side of the relationship is not the person; a missing
                // spouse or empty name leaves the Spouse entry out of the map.
                IPerson spouse = marriageRelationship.Primary == person ? marriageRelationship.Secondary : marriageRelationship.Primary;
                if (spouse != null)
                {
                    string spouseName = spouse.Name.ToString();
                    if (!string.IsNullOrEmpty(spouseName))
                    {
                        elementValues.Add(FormattedElementType.Spouse, spouseName);
                    }
                }

                elementValues.Add(FormattedElementType.Person, person.Name.ToString());

                IEnumerable<FormattedElementTypeInfo> elements = CustomFactSentenceFormatInfo.ExtractElementsFromString(elementValues, str);
                // arg is the relationship, so Spouse elements resolve through its IRelationship
                // case and no weather item is appended, whatever includeHistoricalWeather says.
                retVal.AddRange(GetFormattableDataObjectsFromFact(person, marriageRelationship, str, elements.ToList(), includeHistoricalWeather)
                    );


                if (children.Any())
                {
                    retVal.Add(new FormattableDataObject(GlobalStrings.HadTheFollowingChildren));
                    // The same List control object is added before the first child and again after
                    // the first child's blurb, and an End control closes the list. For three
                    // children: header, List, child1, "\n", List, child2, "\n", child3, "\n", End.
                    var controlObject = GetListFormatControlObject();
                    retVal.Add(new FormattableDataObject(controlObject));
                    for (int i = 0; i < children.Count; i++)
                    {
                        IChild child = children[i];
                        retVal.AddRange(GetNonFocusPersonBlurb(child.Person, includeHistoricalWeather));
                        retVal.Add(new FormattableDataObject("\n"));
                        if (i == 0)
                        {
                            retVal.Add(new FormattableDataObject(controlObject));
                        }
                    }

                    controlObject = new SmartStoryControlObject { TypeOfControl = SmartStoryControlType.End };
                    retVal.Add(new FormattableDataObject(controlObject));
                }
                else
                {
                    retVal.Add(new FormattableDataObject(GlobalStrings.HadNoChildren));
                }
            }

            return retVal;
        }

        private static List<FormattableDataObject> GetFormattableDataObjectsFromFact(IPerson person, object arg, string customFactSentence, List<FormattedElementTypeInfo> formattedElements, bool includeHistoricalWeather)
        {
            List<FormattableDataObject> retVal = new List<FormattableDataObject>();

            int index = 0;
            // Sorts the caller's list in place by StartIndex so the walk below runs left to right;
            // a provider's FormattedElements list passed in is left reordered.
            formattedElements.Sort(new Comparison<FormattedElementTypeInfo>(
                (q, r) =>
                {
                    return q.StartIndex.CompareTo(r.StartIndex);
                }));

            // Example: "John was born in 1900." with Person(0,4) and Date(17,4) gives the Person
            // item, " was born in ", the Date item, and then "." as trailing text.
            foreach (FormattedElementTypeInfo element in formattedElements)
            {
                InsertableDataItem dataItem;
                if (element.StartIndex > index)  //  If we've passed one or more items that don't need to be stylized/hyperlinked, set them out into a regular FormattableDataObject
                {
                    string s = customFactSentence.Substring(index, element.StartIndex - index);
                    FormattableDataObject fdo0 = new FormattableDataObject(s);
                    retVal.Add(fdo0);
                    //  Move index to the beginning of our element.
                    index = element.StartIndex;
                }

                // Fails when an element starts before the current index, that is, it overlaps the
                // previous one; such elements produce no output.
                if (index == element.StartIndex)
                {
                    switch (element.FormattedElementType)
                    {
                        // Person always resolves to the focus person's preferred name fact,
                        // whichever person the element named.
                        case FormattedElementType.Person:
                            dataItem = GetDataItem(person.Facts.GetPreferred(FactTypeID.Name), element.FormattedElementType, false);
                            break;
                        // The marriage comes from a relationship arg directly, or from the
                        // relationship owning a fact arg; any other arg leaves it null, which
                        // yields an empty item.
                        case FormattedElementType.Spouse:
                            IRelationship marriage = null; 
                            switch (arg)
                            {
                                case IRelationship r:
                                    marriage = r;
                                    break;
                                case IFact f:
                                    marriage = (f as IOwned)?.Owner as IRelationship;
                                    break;
                            }
                            dataItem = GetSpouseNameDataItem(person, marriage);
                            break;
                        default:
                            dataItem = GetDataItem(arg as IFact, element.FormattedElementType, false);
                            break;
                    }

                    //  If we've got a valid control, add it to our collection.
                    if (dataItem.ObjectId != null && dataItem.ObjectId != "")
                    {
                        // Items without an ObjectId, such as the empty item from
                        // GetSpouseNameDataItem, are dropped; the index still moves past the
                        // element, so its text is not emitted either.
                        retVal.Add(new FormattableDataObject(dataItem));
                    }

                    index = element.StartIndex + element.Length;
                }

            }

            //  Add any trailing literal text that doesn't need formatting (space or period, most often).
            if (index <= customFactSentence.Length - 1)  //  If we've passed one or more items that don't need to be stylized/hyperlinked, set them out into a regular FormattableDataObject
            {
                // Emits everything after the last element; nothing is added when the last element
                // ends exactly at the string's end. The parentage splice in the summary relies on
                // this piece.
                string s = customFactSentence.Substring(index);
                FormattableDataObject fdo0 = new FormattableDataObject(s);
                retVal.Add(fdo0);
            }

            if (includeHistoricalWeather && arg is IFact fact)
            {
                // When added, the weather item is always the last piece; only facts get one, never
                // relationships.
                retVal.Add(GetHistoricalWeatherItem(fact));
            }

            return retVal;
        }

        private static FormattableDataObject[] GetParentage(IPerson person, bool isFocusPerson, bool includeHistoricalWeather)
        {
            // No preferred parents gives an empty array, which FormatMarriageFact checks before
            // adding its commas.
            if (person.GetPreferredParents() == null)
            {
                return new FormattableDataObject[0];
            }

            List<FormattableDataObject> retVal = new List<FormattableDataObject>();

            // For the focus person: AsThe or WasThe (chosen by whether person.Birth is set), a
            // PrimaryParents item keyed by the person ID, and Of filled with the "C" kinship word.
            // Otherwise there is only Of, with "C" genderized by the person's sex.
            if (isFocusPerson)
            {
                retVal.Add(new FormattableDataObject((person.Birth != null ? GlobalStrings.AsThe : GlobalStrings.WasThe)));
                InsertableDataItem dataItem = new InsertableDataItem
                {
                    ObjectType = SmartStoryObjectType.PrimaryParents,
                    ObjectId = person.ID.ToString()
                };
                retVal.Add(new FormattableDataObject(dataItem));
                retVal.Add(new FormattableDataObject($"{string.Format(GlobalStrings.Of, "C".ToKinship())}"));
            }
            else
            {
                string str = $"{string.Format(GlobalStrings.Of, KinshipRole.Genderize("C", person.Sex).ToKinship())}";
                retVal.Add(new FormattableDataObject(str));
            }

            // Each parent appears only if present and with a name fact; "and" is added only when
            // both do.
            IFact parent1ProperName = person.GetPreferredParents()?.Primary?.Facts.GetPreferred(FactTypeID.Name);
            if (parent1ProperName != null)
            {
                InsertableDataItem dataItem = GetDataItem(parent1ProperName, FormattedElementType.Person, includeHistoricalWeather);
                retVal.Add(new FormattableDataObject(dataItem));
            }

            IFact parent2ProperName = person.GetPreferredParents()?.Secondary?.Facts.GetPreferred(FactTypeID.Name);
            if (parent2ProperName != null)
            {
                if (parent1ProperName != null)  //  Only use "and" if we have two parents.
                {
                    retVal.Add(new FormattableDataObject(GlobalStrings.BioSentenceAnd));
                }
                InsertableDataItem dataItem = GetDataItem(parent2ProperName, FormattedElementType.Person, includeHistoricalWeather);
                retVal.Add(new FormattableDataObject(dataItem));
            }

            return retVal.ToArray();
        }

        public static InsertableDataItem GetDataItem(IFact f, FormattedElementType partType, bool includeHistoricalWeather, string formatString = null)
        {
            InsertableDataItem retVal = new InsertableDataItem
            {
                ObjectId = f.ID.ToString(),
                ObjectType = SmartStoryObjectType.Fact,
                Length = 0,
                Location = 0
            };
            // Default format codes by element: Date "d", Place "p", Time "t", Person "G"; other
            // element types leave FormatString unset. A supplied formatString wins even when
            // empty, which is how names whose "FM" rendering is unknown get "".
            switch (partType)
            {
                case FormattedElementType.Date:
                    retVal.FormatString = formatString ?? "d";
                    break;
                case FormattedElementType.Place:
                    retVal.FormatString = formatString ?? "p";
                    break;
                case FormattedElementType.Time:
                    retVal.FormatString = formatString ?? "t";
                    break;
                case FormattedElementType.Person:
                    retVal.FormatString = formatString ?? "G";
                    break;
                default:
                    break;
            }
            retVal.citationIDs = GetCitationIDs(f);
            // The SHA256 fact hash is computed and stored only when the weather flag is set.
            if (includeHistoricalWeather)
            {
                retVal.UseHistoricalWeather = includeHistoricalWeather;
                retVal.FactHash = SmartStoryTextFieldHelper.GetFactHash(f, SharedFTMSecure.HashStandard.SHA256);
            }
            return retVal;
        }

        private static string[] GetCitationIDs(IFact f)
        {
            List<string> retVal = new List<string>();
            // Collects each citation ID as a string in the order GetAll yields them; a fact
            // without citations gives an empty array.
            foreach (ICitation c in (f as ICitationContainer).Citations.GetAll())
            {
                retVal.Add(c.ID.ToString());
            }
            return retVal.ToArray();
        }

        private static IEnumerable<FormattableDataObject> GetSiblingObjects(IPerson person, IEnumerable<IPerson> siblings, bool includeHistoricalWeather)
        {
            var retVal = new List<FormattableDataObject>();
            // siblings includes the person, so more than one entry means at least one real
            // sibling.
            if (siblings != null && siblings.Count() > 1)
            {
                // The subject is the uppercase He or She pronoun, or the reversed full name when
                // sex is neither male nor female.
                retVal.Add(new FormattableDataObject($"{string.Format(GlobalStrings.BioSentenceHad, (person.Sex == TaldaTor.Shared.Interfaces.Sex.Male ? GlobalStrings.BioSentenceHeUpper : person.Sex == TaldaTor.Shared.Interfaces.Sex.Female ? GlobalStrings.BioSentenceSheUpper : person.Name?.FullNameReversed))}"));

                InsertableDataItem dataItem = new InsertableDataItem
                {
                    ObjectType = SmartStoryObjectType.SiblingsReduced,
                    ObjectId = person.ID.ToString()
                };
                retVal.Add(new FormattableDataObject(dataItem));
                // More than two entries means two or more other siblings, so the plural word is
                // used.
                string siblingWord = siblings.Count() > 2 ? GlobalStrings.BioSentenceSiblings : GlobalStrings.BioSentenceSibling;
                retVal.Add(new FormattableDataObject(string.Format(GlobalStrings.BioSentenceNamely, siblingWord)));

                foreach (IPerson p in siblings)
                {
                    if (p.ID != person.ID)
                    {
                        IFact sibling = p.Facts.GetPreferred(FactTypeID.Name);

                        // Names use "FM" unless that renders as the unknown-name text, in which
                        // case an empty format string is passed.
                        string formatString = "FM";
                        if (sibling.ToString(formatString) == GlobalStrings.PersonNameUnknown)
                        {
                            formatString = "";
                        }

                        InsertableDataItem dataItemSib = GetDataItem(sibling, FormattedElementType.Person, false, formatString);
                        retVal.Add(new FormattableDataObject(dataItemSib));
                        retVal.Add(new FormattableDataObject(", "));
                    }
                }
                // Each sibling is followed by ", " and the last comma is removed. With [self, A,
                // B]: [A, ", ", B, ", "] becomes [A, ", ", B], and "and" then goes before B. With
                // [self, A] it is just [A].
                retVal.RemoveAt(retVal.Count - 1);  //  Remove trailing comma
                if (siblings.Count() > 2)
                {
                    retVal.Insert(retVal.Count - 1, new FormattableDataObject(GlobalStrings.BioSentenceAnd));  //  Insert " and "
                }
                retVal.Add(new FormattableDataObject("."));
            }
            return retVal;
        }

        private static IEnumerable<IPerson> GetSiblings(IRelationship parents)
        {
            // Returns null rather than an empty sequence when the parents are missing or
            // childless; callers test for null. The result is a lazy projection over the child
            // list.
            IList<IChild> sibs = parents?.GetChildren(true);
            if (sibs == null || !sibs.Any())
            {
                return null;
            }

            return sibs.Select(c => c.Person);
        }

        private static IFact GetFamilyFact(IFactContainer marriage)
        {
            // Null when the relationship has no preferred marriage fact; callers skip such
            // relationships.
            return marriage.Facts.GetPreferred(FactTypeID.Marriage);
        }

        private static IEnumerable<FormattableDataObject> FormatMarriageFact(IPerson person, IFact marriageFact, PersonTokenContext ptContext, bool includeHistoricalWeather)
        {
            // Starts with the age intro, which is empty when the person has no dated birth fact;
            // an empty sentence returns only that intro.
            List<FormattableDataObject> retVal = FormatAgeIntro(person, marriageFact.ID);

            CustomFactSentenceFormatInfo formatProvider = new CustomFactSentenceFormatInfo { RootPerson = person, PersonTokenContext = ptContext };
            string str = marriageFact.ToString(marriageFact.Type.SentenceFormat, formatProvider);
            if (string.IsNullOrEmpty(str))
            {
                return retVal;
            }
            // Lowercases the first character so the sentence continues the intro clause; this
            // happens even when the intro is empty.
            str = $"{Char.ToLowerInvariant(str[0])}{str.Substring(1)}";
            List<FormattableDataObject> components = new List<FormattableDataObject>();
            // A private marriage still prints its sentence, but as plain text with no items, so no
            // spouse item is found below and no spouse parentage is attached.
            if (!marriageFact.IsPrivate)
            {
                components = GetFormattableDataObjectsFromFact(person, marriageFact, str, formatProvider.FormattedElements, false);
            }
            else
            {
                components.Add(new FormattableDataObject(str));
            }

            // The spouse is the other side of the relationship that owns the fact. Its name fact
            // ID matches the ObjectId GetSpouseNameDataItem put into the Spouse item, so it
            // locates that piece; if several match, the last one wins.
            var rel = ((marriageFact as IOwned)?.Owner as IRelationship);
            IPerson spouse = rel.Primary == person ? rel.Secondary : rel.Primary;
            long spouseId = -1;
            if (spouse != null)
            {
                spouseId = (int)spouse.Facts.GetPreferred(FactTypeID.Name).ID; 
            }
            int spouseIndex = -1;
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i].DataItem is InsertableDataItem item && item.ObjectType == SmartStoryObjectType.Fact && spouseId.ToString() == item.ObjectId)
                {
                    spouseIndex = i;
                }
            }

            if (spouseIndex >= 0)
            {

                var spouseParents = GetParentage(spouse, false, false);

                if (spouseParents.Any())
                {
                    // Wraps the spouse's parentage in commas right after the spouse item: [x,
                    // spouse, y] becomes [x, spouse, ",", Of, parent names, ",", y]. The
                    // pre-increments leave spouseIndex at the first parentage piece, so adding the
                    // count places the closing comma after the last one.
                    components.Insert(++spouseIndex, new FormattableDataObject(","));
                    components.InsertRange(++spouseIndex, spouseParents);
                    components.Insert(spouseIndex + spouseParents.Count(), new FormattableDataObject(","));
                }

            }

            retVal.AddRange(components);

            if (includeHistoricalWeather)
            {
                // Added here once, because the sentence above was split with weather turned off.
                retVal.Add(GetHistoricalWeatherItem(marriageFact));
            }

            return retVal;
        }


        /// <summary>
        /// Paragraph list with a left indent of 400; GetChildren uses it to open and re-mark the
        /// children list.
        /// </summary>
        private static SmartStoryControlObject GetListFormatControlObject()
        {
            return new SmartStoryControlObject
            {
                TypeOfControl = SmartStoryControlType.List,
                ControlParameters = new ListFormat
                {
                    Type = ListType.Paragraph,
                    LeftIndent = 400
                }
            };
        }

        private static IEnumerable<FormattableDataObject> GetNonFocusPersonBlurb(IPerson person, bool includeHistoricalWeather)
        {
            List<FormattableDataObject> retVal = new List<FormattableDataObject>();
            IFact birthFact = person.Birth;
            IFact deathFact = person.Death;

            // One marriage fact per relationship, null where a relationship has none. Nulls stay
            // in the list, compare as equal to everything, and are skipped in the loop below.
            var marriages = person.GetRelationships(false);
            List<IFact> mFacts = new List<IFact>();
            foreach (IRelationship r in marriages)
            {
                mFacts.Add(r.Facts.GetPreferred(FactTypeID.Marriage));
            }
            mFacts.Sort(MarriageFactDateComparison);

            CustomFactSentenceFormatInfo formatProvider = new CustomFactSentenceFormatInfo { RootPerson = person };


            // One provider serves every sentence; after the first (birth, or the name fallback) it
            // switches to Relative, so death and marriage sentences are formatted in that context.
            if (birthFact != null)
            {
                string str = birthFact.ToString(birthFact.Type.SentenceFormat, formatProvider);
                retVal.AddRange(GetFormattableDataObjectsFromFact(person, birthFact, str, formatProvider.FormattedElements, includeHistoricalWeather));
                formatProvider.PersonTokenContext = PersonTokenContext.Relative;
            }
            else
            {
                // Without a birth fact the blurb opens with only the name item and a period, using
                // the same "FM" unknown-name rule as siblings.
                IFact name = person.Facts.GetPreferred(FactTypeID.Name);
                var formatString = "FM";
                if (name.ToString(formatString) == GlobalStrings.PersonNameUnknown)
                {
                    formatString = "";
                }
                retVal.Add(new FormattableDataObject(GetDataItem(name, FormattedElementType.Person, includeHistoricalWeather, formatString)));
                retVal.Add(new FormattableDataObject("."));
                formatProvider.PersonTokenContext = PersonTokenContext.Relative;
            }
            if (deathFact != null)
            {
                string str = deathFact.ToString(deathFact.Type.SentenceFormat, formatProvider);
                retVal.AddRange(GetFormattableDataObjectsFromFact(person, deathFact, str, formatProvider.FormattedElements, includeHistoricalWeather));
                formatProvider.PersonTokenContext = PersonTokenContext.Relative;
            }

            foreach (IFact fact in mFacts)
            {
                if (fact != null)
                {
                    string str = fact.ToString(fact.Type.SentenceFormat, formatProvider);
                    retVal.AddRange(GetFormattableDataObjectsFromFact(person, fact, str, formatProvider.FormattedElements, includeHistoricalWeather));
                    formatProvider.PersonTokenContext = PersonTokenContext.Relative;
                }
            }


            return retVal;
        }

        /// <summary>
        /// Shared comparer that orders relationships by their marriage fact, used for both the
        /// summary's marriage sentences and the other-spouse child lists so they follow the same
        /// order.
        /// </summary>
        private static readonly IComparer<IRelationship> relationshipComparer = new RelationshipDateComparer(FactTypeID.Marriage);

        /// <summary>
        /// Treats a missing fact or date as equal to anything and turns comparison exceptions into
        /// equality, so sorting does not throw; List.Sort is not stable, so such equal entries may
        /// land in any order.
        /// </summary>
        private static int MarriageFactDateComparison(IFact p, IFact q)
        {
            try
            {
                int retVal = p?.Date != null && q?.Date != null ? p.Date.CompareTo(q.Date) : 0;
                return retVal;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns an item with no ObjectId when there is no relationship or no spouse, and
        /// GetFormattableDataObjectsFromFact drops such items. Otherwise it references the spouse's
        /// preferred name fact and its citations, with no format string set.
        /// </summary>
        public static InsertableDataItem GetSpouseNameDataItem(IPerson person, IRelationship r)
        {
            InsertableDataItem retVal = new InsertableDataItem();
            if (r == null)
            {
                return retVal;
            }
            IPerson spouse = r.Primary == person ? r.Secondary : r.Primary;
            if (spouse != null)
            {
                IFact spouseName = spouse.Facts.GetPreferred(FactTypeID.Name);
                retVal = new InsertableDataItem
                {
                    ObjectId = spouseName.ID.ToString(),
                    ObjectType = SmartStoryObjectType.Fact
                };
                retVal.citationIDs = GetCitationIDs(spouseName);
                return retVal;
            }

            return retVal;
        }

        /// <summary>
        /// Needs a preferred birth fact with a date, otherwise returns empty. Pronoun: He for male,
        /// ThisPerson for unknown, She for any other value. The AgeForMarriageDate ObjectId joins
        /// the birth fact ID and the target fact ID, for example "12:34".
        /// </summary>
        private static List<FormattableDataObject> FormatAgeIntro(IPerson person, FactID factForAgeId)
        {
            List<FormattableDataObject> retVal = new List<FormattableDataObject>();
            IFact ageFact = person.Facts.GetPreferred(FactTypeID.Birth);
            if (ageFact != null && ageFact.Date != null)
            {
                var baseText = person.Sex == Sex.Male ? GlobalStrings.BioSentenceHe : GlobalStrings.BioSentenceShe;
                if (person.Sex == Sex.Unknown) baseText = GlobalStrings.BioSentenceThisPerson;
                FormattableDataObject fdo = new FormattableDataObject(string.Format(GlobalStrings.BioSentenceWhen, baseText));
                retVal.Add(fdo);
                InsertableDataItem idi = new InsertableDataItem();

                idi.ObjectType = SmartStoryObjectType.AgeForMarriageDate;
                idi.ObjectId = $"{ageFact.ID}:{factForAgeId}";
                retVal.Add(new FormattableDataObject(idi));

                retVal.Add(new FormattableDataObject(", "));
            }
            return retVal;
        }

        /// <summary>
        /// Standalone weather reference for a fact, with the same fact ID and SHA256 hash that
        /// GetDataItem uses when weather is on, but with FormatString set to a single space and no
        /// format provider.
        /// </summary>
        private static FormattableDataObject GetHistoricalWeatherItem(IFact fact)
        {
            InsertableDataItem idi = new InsertableDataItem
            {
                ObjectId = $"{fact.ID}",
                ObjectType = SmartStoryObjectType.Fact,
                FormatProvider = null,
                FormatString = " ",
                UseHistoricalWeather = true,
                FactHash = SmartStoryTextFieldHelper.GetFactHash(fact, SharedFTMSecure.HashStandard.SHA256),
                Location = 0,
                Length = 0

            };
            return new FormattableDataObject(idi);
        }
    }
}
