/*
 * Builds in-memory category lists from the database's DBCategory table. When the database is not
 * ready, the constructor subscribes to its load event, starts loading "signlanguagedb" and fills
 * the lists once loading finishes; otherwise it fills them at once. Until then AllCategories and
 * RootCategories are null and Initialized is false. Init drops duplicates, collects root
 * categories flagged IsHighestCategory and sorts them by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TenEyes;
using UnityEngine;

namespace PRIBEVIA
{
    public class CategoryContainer
    {
        private readonly DatabaseHandler database;

        /// <summary>
        /// All categories in database
        /// </summary>
        public List<DBCategory> AllCategories { get; private set; }
        /// <summary>
        /// All root categories in database
        /// </summary>
        public List<DBCategory> RootCategories { get; private set; }
        public bool Initialized { get; private set; }

        public CategoryContainer() : this(CoreData.Instance.Database)
        {
        }

        public CategoryContainer(DatabaseHandler database)
        {
            this.database = database;

            if (!database.Ready)
            {
                this.database.OnDBLoaded += (DatabaseHandler result) =>
                {
                    Debug.Log("Database for categories loaded");
                    Init(database.GetTable<DBCategory>().ToArray());
                    Initialized = true;
                };
                // A loading error is only logged; the lists stay null and Initialized stays false.
                this.database.OnDBLoadingError += (string err) => { Debug.LogError(err); };
                
                this.database.Init("signlanguagedb");
            }
            else
            {
                Init(database.GetTable<DBCategory>().ToArray());
                Initialized = true;
            }
        }

        /// <summary>
        /// Initialize Categories from DBCategories
        /// </summary>
        /// <param name="categories"></param>
        void Init(params DBCategory[] categories)
        {
            AllCategories = new List<DBCategory>();
            RootCategories = new List<DBCategory>();

            Debug.Log("Init root categories");
            foreach (DBCategory cat in categories)
            {
                // Contains compares by DBCategory's equality, which is reference equality unless
                // that type overrides Equals.
                if (!AllCategories.Contains(cat))
                {
                    AllCategories.Add(cat);
                }
                if (cat.IsHighestCategory && !RootCategories.Contains(cat))
                {
                    RootCategories.Add(cat);
                }
            }
            RootCategories.Sort((c1, c2) => { return c1.categoryName.CompareTo(c2.categoryName); });
        }


        /// <summary>
        /// Call only after Initialized, since it scans AllCategories; the result lists each
        /// category whose parentCatID equals cat.id, in table order.
        /// </summary>
        public List<DBCategory> GetChildrenCategories(DBCategory cat)
        {
            List<DBCategory> children = new List<DBCategory>();

            foreach(DBCategory other in AllCategories)
            {
                if(other.parentCatID == cat.id)
                {
                    if (!children.Contains(other))
                    {
                        children.Add(other);
                    }
                }
            }
            return children;
        }
    }
}
