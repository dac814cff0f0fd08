/*
 * Finds gestures whose formatted name contains the search term. Options can also match synonyms
 * and include alphabet and PMS gestures. All matches are sorted by id, duplicates removed, and the
 * list cut to maxResults.
 */
using System.Collections.Generic;
using System.Linq;
using TenEyes;
using UnityEngine;

namespace PRIBEVIA
{
    public class SearchHandler
    {
        public class SearchOptions
        {
            public bool caseSensitive;
            public bool includePMS;
            public bool includeAlphabet;
            public int maxResults;
            public bool includeSynonyms;

            /// <summary>
            /// Returns a new instance on each access, so callers can change it freely.
            /// </summary>
            public static SearchOptions Default
            {
                get
                {
                    return new SearchOptions();
                }
            }

            /// <summary>
            /// Defaults: case-insensitive, synonyms on, no result limit (-1), PMS and alphabet
            /// gestures off.
            /// </summary>
            public SearchOptions(bool caseSens = false, bool includeSynonyms = true, int maxResults = -1, bool includePMS = false, bool includeAlphabet = false)
            {
                caseSensitive = caseSens;
                this.includeSynonyms = includeSynonyms;
                this.includePMS = includePMS;
                this.includeAlphabet = includeAlphabet;
                this.maxResults = maxResults;
            }
        }

        /// <summary>
        /// Search in gestures for name or value depending on what is given
        /// </summary>
        /// <param name="term"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public List<Gesture> Search(string term, SearchOptions options = null)
        {
            if (options == null)
            {
                // Without options, the defaults apply but the limit becomes the MainGestures
                // count, e.g. 200 main gestures cap results at 200.
                options = new SearchOptions(false, true, -1);
                options.maxResults = CoreData.Instance.GestureContainer.MainGestures.Count;
            }

            if (!options.caseSensitive)
            {
                // The term is lowercased once here; names and synonyms are lowercased per
                // comparison below.
                term = term.ToLower();
            }

            GestureContainer container = CoreData.Instance.GestureContainer;

            var results = container.NormalGestures.Where((g) => {
                return (options.caseSensitive ? g.GestureData.FormattedName.Contains(term)
                    : g.GestureData.FormattedName.ToLower().Contains(term));
            }).ToList();
            if (options.includeSynonyms)
            {
                // A gesture matching by both name and synonym is added twice here; Distinct below
                // removes the second copy.
                results.AddRange(container.NormalGestures.Where((g) =>
                {
                    if (!options.caseSensitive)
                    {
                        // A gesture matches when any of its synonyms, resolved through
                        // GetFormattedName, contains the term.
                        return g.Synonyms.Where((s) => { return container.GetFormattedName(s).ToLower().Contains(term); }).Count() > 0;
                    }
                    return g.Synonyms.Where((s) => { return container.GetFormattedName(s).Contains(term); }).Count() > 0;
                }));
            }
            if (options.includeAlphabet)
            {
                results.AddRange(container.AlphabetGestures.Where((g) => {
                    return (options.caseSensitive ? g.GestureData.FormattedName.Contains(term)
                        : g.GestureData.FormattedName.ToLower().Contains(term)); 
                }).ToList());
            }

            if (options.includePMS)
            {
                results.AddRange(container.PMSGestures.Where((g) => { 
                    return (options.caseSensitive ? g.GestureData.FormattedName.Contains(term)
                        : g.GestureData.FormattedName.ToLower().Contains(term)); 
                }).ToList());
            }

            // Sorting comes before Distinct, which keeps the first occurrence of each gesture, so
            // the sorted order survives.
            results = results.NaturalSortById((g) => { return g.GestureData.id; }).Distinct().ToList();

            // A limit of zero or less means no limit. Otherwise, e.g. 50 results with limit 20
            // keep the first 20 after sorting.
            if (options.maxResults > 0 && results.Count > options.maxResults)
            {
                results = results.GetRange(0, options.maxResults);
            }

            return results;
        }
    }
}
