/*
 * Loads gesture rows from the database handler, wraps each in a Gesture and sorts it into category
 * lists that the rest of the app reads through license-gated properties. Construction either fills
 * the lists at once or, when the database is not ready yet, defers AddGestures to the load event
 * and leaves Initialized false until then. Non-holdback gestures are also keyed by id in a
 * dictionary that backs HasGesture, GetGesture and RemoveGestures, while holdbacks live only in
 * their own list. The lists change only through AddGestures and RemoveGestures, and the private
 * validators report missing synonym targets and assets to the log.
 */
using System.Collections.Generic;
using System.Linq;
using TenEyes;
using UnityEngine;

namespace PRIBEVIA
{
    public class GestureContainer
    {
        /// <summary>
        /// Size cap for each gated list property while no valid license exists; with 12 main
        /// gestures an unlicensed caller sees the first 5 in insertion order.
        /// </summary>
        public const int NumGesturesWithoutLicense = 5;
        private readonly DatabaseHandler database;
        /// <summary>
        /// Holds every added gesture that is neither a holdback, a synonym nor a composition
        /// special; the barrier-free, alphabet, PMS and normal lists are drawn from it.
        /// </summary>
        private List<Gesture> mainGestures = new();
        private List<Gesture> holdbacks = new();
        private List<Gesture> barrierFreeGestures = new();
        private List<Gesture> compositionSpecialGestures = new();
        private List<Gesture> synonymGestures = new();
        private List<Gesture> normalGestures = new();
        private List<Gesture> pmsGestures = new();
        private List<Gesture> alphabetGestures = new();
        /// <summary>
        /// Id index of all non-holdback gestures, synonyms and composition specials included;
        /// HasGesture and GetGesture read only this.
        /// </summary>
        private Dictionary<string, Gesture> gesturesCollection = new();

        public IReadOnlyList<Gesture> MainGestures
        {
            get
            {
                // Without a valid license this returns a new copy of at most
                // NumGesturesWithoutLicense entries, so edits to it do not reach the container;
                // with a license it returns the live backing list. The license is read on every
                // access, so results change as soon as a license is activated or reset.
                if (!Singleton<CoreData>.Instance.LicenseManager.HasValidLicense)
                {
                    return mainGestures.Take(NumGesturesWithoutLicense).ToList();
                }

                return mainGestures;
            }
        }

        public IReadOnlyList<Gesture> Holdbacks
        {
            // Holdbacks are returned in full regardless of license state.
            get { return holdbacks; }
        }

        public IReadOnlyList<Gesture> BarrierFreeGestures
        {
            get
            {
                // The cap is applied to this list on its own, so its first 5 entries need not be
                // among the first 5 of MainGestures.
                if (!Singleton<CoreData>.Instance.LicenseManager.HasValidLicense)
                {
                    return barrierFreeGestures.Take(NumGesturesWithoutLicense).ToList();
                }

                return barrierFreeGestures;
            }
        }

        public IReadOnlyList<Gesture> CompositionSpecialGestures
        {
            get
            {
                if (!Singleton<CoreData>.Instance.LicenseManager.HasValidLicense)
                {
                    return compositionSpecialGestures.Take(NumGesturesWithoutLicense).ToList();
                }

                return compositionSpecialGestures;
            }
        }

        public IReadOnlyList<Gesture> SynonymGestures
        {
            get
            {
                if (!Singleton<CoreData>.Instance.LicenseManager.HasValidLicense)
                {
                    return synonymGestures.Take(NumGesturesWithoutLicense).ToList();
                }

                return synonymGestures;
            }
        }

        public IReadOnlyList<Gesture> NormalGestures
        {
            get
            {
                if (!Singleton<CoreData>.Instance.LicenseManager.HasValidLicense)
                {
                    return normalGestures.Take(NumGesturesWithoutLicense).ToList();
                }

                return normalGestures;
            }
        }

        public IReadOnlyList<Gesture> PMSGestures
        {
            get
            {
                if (!Singleton<CoreData>.Instance.LicenseManager.HasValidLicense)
                {
                    return pmsGestures.Take(NumGesturesWithoutLicense).ToList();
                }

                return pmsGestures;
            }
        }

        public IReadOnlyList<Gesture> AlphabetGestures
        {
            get
            {
                if (!Singleton<CoreData>.Instance.LicenseManager.HasValidLicense)
                {
                    return alphabetGestures.Take(NumGesturesWithoutLicense).ToList();
                }

                return alphabetGestures;
            }
        }

        /// <summary>
        /// False until the initial table load has run through AddGestures.
        /// </summary>
        public bool Initialized { get; private set; } = false;

        public GestureContainer(DatabaseHandler databasehandler = null)
        {
            // A null handler falls back to the shared database from CoreData.
            database = databasehandler == null ? Singleton<CoreData>.Instance.Database : databasehandler;

            if (!database.Ready)
            {
                // Handlers are attached before Init so a load that finishes during the Init call
                // still reaches them; the load result argument is not inspected, the table is read
                // regardless.
                database.OnDBLoaded += result =>
                {
                    Debug.Log("Database loaded");
                    AddGestures(database.GetTable<DBData>().ToArray());
                    Debug.Log("Initialized Container with " + holdbacks.Count + " holds");
                    Initialized = true;
                };
                // Load errors are only logged, and Initialized then stays false.
                database.OnDBLoadingError += err => Debug.LogError(err);
                database.Init("signlanguagedb");
            }
            else
            {
                // The database is already loaded, so the lists are filled synchronously and the
                // container is usable as soon as the constructor returns.
                AddGestures(database.GetTable<DBData>().ToArray());
                Initialized = true;
            }
        }

        /// <summary>
        /// Checks if a gesture with the given gesture id exists in the GestureContainer
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool HasGesture(string id)
        {
            // Holdbacks are not in the id index, so this is false for an id known only as a
            // holdback. A null id makes the dictionary throw instead of returning false.
            return gesturesCollection.ContainsKey(id);
        }

        /// <summary>
        /// Adds the passed in gestures to the collection of all gestures in this gesture container.
        /// Each entry will be check for its existence in the collection, if its already there it'll be skipped to avoid duplicates.
        /// </summary>
        /// <param name="gestures"></param>
        public void AddGestures(params DBData[] gestures)
        {
            foreach (DBData gesture in gestures)
            {
                // Null rows are skipped silently, unlike duplicates, which are logged.
                if (gesture == null)
                {
                    continue;
                }

                // Duplicates are detected only against the id index, so a repeated holdback id
                // passes here and is caught by the holdback list lookup below instead.
                if (HasGesture(gesture.id))
                {
                    Debug.LogWarning("GestureContainer.AddGestures(): gesture with id: " + gesture.id +
                                     $" already exists in container. Skip.");
                    continue;
                }

                // Synonym and composition rows are looked up by this gesture's id in their own
                // tables and handed to the Gesture constructor.
                var synonyms = database.GetItems<DBSynonyms>(gesture.id, "dbID");
                var compositions = database.GetItems<DBCompositions>(gesture.id, "dbDataID");
                // Without a category a blank DBCategory is used; with one, the first row whose id
                // equals gesture.category is taken.
                var category = gesture.HasCategory
                    ? database.GetItems<DBCategory>(gesture.category, "id").FirstOrDefault()
                    : new DBCategory();
#pragma warning disable 0618
                // A category id the database does not know yields a placeholder whose categoryName
                // is the raw category value, so the gesture still gets a non-null Category.
                if (category == null)
                {
                    Debug.LogWarning("Cannot get category from database with id: " + gesture.category +
                                     " - create a new parent category from it");
                    category = new DBCategory();
                    category.categoryName = gesture.category;
                }
#pragma warning restore 0618

                // Holdbacks go only to their own list: they are not indexed by id and never appear
                // in the main, synonym or derived lists.
                if (gesture.Holdback)
                {
                    if (!holdbacks.Any(h => h.GestureData.id == gesture.id))
                        holdbacks.Add(new Gesture(gesture, category, synonyms, compositions));
                }

                else
                {
                    Gesture newGesture = new Gesture(gesture, category, synonyms, compositions);
                    // Add would throw on an existing key; the HasGesture check above has already
                    // skipped those ids.
                    gesturesCollection.Add(gesture.id, newGesture);

                    // Synonyms and composition specials are indexed but kept out of mainGestures,
                    // so the gated main list, category lookups and category counts never include
                    // them.
                    if (newGesture.Type == GestureType.Synonym)
                    {
                        synonymGestures.Add(newGesture);
                    }
                    else if (newGesture.Type == GestureType.CompositionSpecial)
                    {
                        compositionSpecialGestures.Add(newGesture);
                    }
                    else
                    {
                        mainGestures.Add(newGesture);
                        // Barrier-free membership needs a sprite under the gesture's MetacomID;
                        // outside play mode the asset check is skipped and this list stays empty.
                        if (Application.isPlaying &&
                            Singleton<CoreData>.Instance.Addressables.AssetExists<Sprite>(newGesture.MetacomID))
                        {
                            barrierFreeGestures.Add(newGesture);
                        }

                        // Alphabet is tested first, so a gesture flagged as both alphabet and PMS
                        // lands only in alphabetGestures; each main gesture ends up in exactly one
                        // of these three lists.
                        if (newGesture.IsAlphabet)
                        {
                            alphabetGestures.Add(newGesture);
                        }
                        else if (newGesture.IsPMS)
                        {
                            pmsGestures.Add(newGesture);
                        }
                        else
                        {
                            normalGestures.Add(newGesture);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the passed in gestures from the collection of all gestures in this gesture container.
        /// Each entry will be check for its existence in the collection, if its not there it'll be skipped.
        /// </summary>
        /// <param name="gestures"></param>
        public void RemoveGestures(params DBData[] gestures)
        {
            foreach (DBData gesture in gestures)
            {
                // Ids not in the index are skipped with a warning; that includes holdbacks, which
                // this method therefore never removes.
                if (!HasGesture(gesture.id))
                {
                    Debug.LogWarning("GestureContainer.RemoveGestures(): gesture with id: " + gesture.id +
                                     " does not exist in container. Skip.");
                    continue;
                }

                // The same Gesture instance was added to the derived lists, so removing by
                // reference from each list below finds it.
                Gesture gestureObj = gesturesCollection[gesture.id];
                gesturesCollection.Remove(gesture.id);

                // A main gesture sits in up to three lists at once (main, barrier-free and one of
                // alphabet, PMS or normal), so every list is checked rather than stopping at the
                // first hit.
                if (mainGestures.Contains(gestureObj))
                {
                    mainGestures.Remove(gestureObj);
                }

                if (barrierFreeGestures.Contains(gestureObj))
                {
                    barrierFreeGestures.Remove(gestureObj);
                }

                if (synonymGestures.Contains(gestureObj))
                {
                    synonymGestures.Remove(gestureObj);
                }

                if (compositionSpecialGestures.Contains(gestureObj))
                {
                    compositionSpecialGestures.Remove(gestureObj);
                }

                if (alphabetGestures.Contains(gestureObj))
                {
                    alphabetGestures.Remove(gestureObj);
                }

                if (pmsGestures.Contains(gestureObj))
                {
                    pmsGestures.Remove(gestureObj);
                }

                if (normalGestures.Contains(gestureObj))
                {
                    normalGestures.Remove(gestureObj);
                }
            }
        }

        /// <summary>
        /// Returns the Gesture object with passed in gestureId from the collection of all gestures in this gesture container.
        /// If the gestureId is unknown in this container, null is returned
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Gesture GetGesture(string id)
        {
            // Unknown ids log a warning and yield null; callers that only want to probe should use
            // HasGesture.
            if (!HasGesture(id))
            {
                Debug.LogWarning($"GestureContainer.GetGesture(): gesture with id: {id} does not exist in " +
                                 $"container. Return null.");
                return null;
            }

            return gesturesCollection[id];
        }

        /// <summary>
        /// Returns the formatted gesture name for a given Gesture ID. If there is no Gesture
        /// with that id, string.Empty is returned, no null!
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetFormattedName(string id)
        {
            // HasGesture is checked first so an unknown id returns empty without the warning
            // GetGesture would log.
            return HasGesture(id) ? GetGesture(id).GestureData.FormattedName : string.Empty;
        }
        /// <summary>
        /// Matches only gestures whose category id equals cat.id, so child categories are not
        /// included, unlike the count below. The source is the license-gated list, so unlicensed
        /// results come only from its first 5 entries.
        /// </summary>
        public List<Gesture> GetGesturesForCategory(DBCategory cat, bool barrierfreeOnly)
        {
            if (cat.IsAllGestures)
            {
                // Copies the gated list so the caller may change the result without touching the
                // container.
                return new List<Gesture>(barrierfreeOnly ? BarrierFreeGestures : MainGestures);
            }

            return (barrierfreeOnly ? BarrierFreeGestures : MainGestures).Where(g => g.Category.id == cat.id)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Counts gestures in cat and in all of its descendant categories, walking the tree
        /// depth-first with an explicit stack. Example: A has child B and B has child C; the set
        /// becomes {A, B, C} and every gated gesture whose category id is one of those is counted.
        /// </summary>
        public int GetTotalNumberOfChildrenGesturesForCategory(DBCategory cat, bool barrierfreeOnly)
        {
            if (cat.IsAllGestures)
            {
                if (!barrierfreeOnly)
                {
                    return MainGestures.Count;
                }

                return BarrierFreeGestures.Count;
            }

            // Collected as a set, so a category reached twice still counts as one id in the
            // membership test.
            HashSet<string> allRelevantCategoryIDs = new();
            var categoriesToCheck = new Stack<DBCategory>();
            categoriesToCheck.Push(cat);

            while (categoriesToCheck.Count > 0)
            {
                var currCategory = categoriesToCheck.Pop();
                allRelevantCategoryIDs.Add(currCategory.id);

                foreach (var child in Singleton<CoreData>.Instance.CategoryContainer.GetChildrenCategories(currCategory))
                {
                    categoriesToCheck.Push(child);
                }
            }

            // Gestures without a category are skipped; with no license only the first 5 entries of
            // the chosen list can be counted.
            return (barrierfreeOnly ? BarrierFreeGestures : MainGestures).Count(g =>
                g.Category != null && allRelevantCategoryIDs.Contains(g.Category.id));
        }

        /// <summary>
        /// Returns a list of all gestures that have a gestureId as passed in list entry.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public List<Gesture> GetGestures(params string[] ids)
        {
            List<Gesture> result = new();

            // An explicit null argument yields an empty list.
            if (ids == null)
            {
                return result;
            }

            // Unknown ids are dropped after GetGesture logs them; repeated ids produce repeated
            // entries, in input order.
            foreach (string id in ids)
            {
                Gesture g = GetGesture(id);
                if (g != null)
                {
                    result.Add(g);
                }
            }

            return result;
        }


        /// <summary>
        /// Checks if all items in the GestureContainer are pointing to other valid gestures
        /// and if there are no duplicate entries. E.g. Validates if gestures' synonyms are pointing
        /// to a gesture entry with its matching gesture id.
        /// </summary>
        private void Validate()
        {
            // Only the synonym check below sets result; the asset validators log their own
            // findings and do not change the final verdict.
            bool result = true;

            foreach (Gesture gesture in gesturesCollection.Values)
            {
                // Each synonym id must resolve to an indexed gesture; holdback ids are not
                // indexed, so a synonym pointing at one fails.
                foreach (string synonym in gesture.Synonyms)
                {
                    if (!gesturesCollection.ContainsKey(synonym))
                    {
                        // Error logging can be turned off through CoreData, but the failure is
                        // recorded either way.
                        if (Singleton<CoreData>.Instance.LogValidationErrors)
                        {
                            Debug.LogError(
                                $"gesturesCollection.Validate(): validation error, found synonym with id: {synonym}, but we don't have a gesture entry with this id!");
                        }

                        result = false;
                    }
                }
            }

            ValidateDatabase();
            ValidateMetacomSprites();
            ValidateGestureSprites();
            ValidateGestureVideos();
            ValidateZoomSprites();
            ValidateGestureAudio();

            if (result == false)
            {
                Debug.LogError("gesturesCollection.Validate(): validation failed");
            }
            else
            {
                Debug.Log("gesturesCollection.Validate(): validation successfull");
            }
        }

        private void ValidateDatabase()
        {
        }

        private void ValidateMetacomSprites()
        {
            List<string> missingSpriteIDs = new(); //for faster access than using Strings.Contains, performence matters
            // Validators read the backing field, so they cover every main gesture regardless of
            // license state.
            foreach (var gesture in mainGestures)
            {
                // Gestures with compositions, PMS gestures and alphabet gestures are skipped by
                // this sprite check.
                if (!gesture.HasCompositions && !gesture.IsPMS && !gesture.IsAlphabet)
                {
                    // An id already in the list skips the asset lookup, so each missing id is
                    // reported once even when several gestures share it.
                    if (!missingSpriteIDs.Contains(gesture.MetacomID))
                    {
                        if (!Singleton<CoreData>.Instance.Addressables.AssetExists<Sprite>(gesture.MetacomID))
                        {
                            missingSpriteIDs.Add(gesture.MetacomID);
                        }
                    }
                }
            }

            if (missingSpriteIDs.Count == 0)
            {
                Debug.Log("Metacom Sprite validation successfull, all sprites exist");
            }
            else
            {
                // All missing ids go into a single error entry, one per line.
                string errString = "Missing " + missingSpriteIDs.Count + " metacom sprites: " + System.Environment.NewLine;
                foreach (var missingEntry in missingSpriteIDs)
                {
                    errString += missingEntry + System.Environment.NewLine;
                }
                Debug.LogError(errString);
            }
        }

        private void ValidateGestureSprites()
        {
            List<string> missingSpriteIDs = new(); //for faster access than using Strings.Contains, performence matters
            // Same pattern as the check above, but for every main gesture's ImageID, without the
            // composition, PMS or alphabet exclusions.
            foreach (var gesture in mainGestures)
            {
                if (!missingSpriteIDs.Contains(gesture.ImageID))
                {
                    if (!Singleton<CoreData>.Instance.Addressables.AssetExists<Sprite>(gesture.ImageID))
                    {
                        missingSpriteIDs.Add(gesture.ImageID);
                    }
                }
            }

            if (missingSpriteIDs.Count == 0)
            {
                Debug.Log("Gesture Sprite validation successfull, all sprites exist");
            }
            else
            {
                string errString = "Missing " + missingSpriteIDs.Count + " gesture sprites: " + System.Environment.NewLine;
                foreach (var missingEntry in missingSpriteIDs)
                {
                    errString += missingEntry + System.Environment.NewLine;
                }
                Debug.LogError(errString);
            }
        }
        private void ValidateZoomSprites()
        {
            List<string> missingSpriteIDs = new(); //for faster access than using Strings.Contains, performence matters
            // Gestures whose ids are listed in DebugGestureInfos.GesturesWithNoZoom are excluded
            // before their ZoomID is checked.
            foreach (Gesture gesture in mainGestures.Where(g => !DebugGestureInfos.GesturesWithNoZoom.Contains(g.GestureData.id)))
            {
                if (!missingSpriteIDs.Contains(gesture.ZoomID))
                {
                    if (!Singleton<CoreData>.Instance.Addressables.AssetExists<Sprite>(gesture.ZoomID))
                    {
                        missingSpriteIDs.Add(gesture.ZoomID);
                    }
                }
            }

            if (missingSpriteIDs.Count == 0)
            {
                Debug.Log("Gesture Zoom Sprite validation successfull, all sprites exist");
            }
            else
            {
                string errString = "Missing " + missingSpriteIDs.Count + " zoom sprites: " + System.Environment.NewLine;
                foreach (var missingEntry in missingSpriteIDs)
                {
                    errString += missingEntry + System.Environment.NewLine;
                }
                Debug.LogError(errString);
            }
        }
        private void ValidateGestureVideos()
        {
            List<string> missingVideoIDs = new(); //for faster access than using Strings.Contains, performence matters
            foreach (var gesture in mainGestures)
            {
                if (!missingVideoIDs.Contains(gesture.VideoID))
                {
                    // Looks for a VideoClip asset under each VideoID.
                    if (!Singleton<CoreData>.Instance.Addressables.AssetExists<UnityEngine.Video.VideoClip>(gesture.VideoID))
                    {
                        missingVideoIDs.Add(gesture.VideoID);
                    }
                }
            }

            if (missingVideoIDs.Count == 0)
            {
                Debug.Log("Gesture Video validation successfull, all videos exist");
            }
            else
            {
                string errString = "Missing " + missingVideoIDs.Count + " gesture videos: " + System.Environment.NewLine;
                foreach (var missingEntry in missingVideoIDs)
                {
                    errString += missingEntry + System.Environment.NewLine;
                }
                Debug.LogError(errString);
            }
        }
        private void ValidateGestureAudio()
        {
            List<string> missingIDs = new(); //for faster access than using Strings.Contains, performence matters
            foreach (var gesture in mainGestures)
            {
                if (!missingIDs.Contains(gesture.AudioID))
                {
                    // Looks for an AudioClip asset under each AudioID.
                    if (!Singleton<CoreData>.Instance.Addressables.AssetExists<AudioClip>(gesture.AudioID))
                    {
                        missingIDs.Add(gesture.AudioID);
                    }
                }
            }

            if (missingIDs.Count == 0)
            {
                Debug.Log("Gesture Audio validation successfull, all videos exist");
            }
            else
            {
                string errString = "Missing " + missingIDs.Count + " gesture audio files: " + System.Environment.NewLine;
                foreach (var missingEntry in missingIDs)
                {
                    errString += missingEntry + System.Environment.NewLine;
                }
                Debug.LogError(errString);
            }
        }
    }
}
