/*
 * Opens a local SQLite database for a named content set, answers typed queries over it, and
 * defines the row classes plus a Gesture object built from those rows. Init with only a name runs
 * a coroutine on a hidden persistent GameObject; it compares a cached version text with one
 * fetched from the server, downloads a newer .db into persistentDataPath when needed, and
 * otherwise opens the cached file or the copy in streamingAssets. The TextAsset overload writes
 * the given bytes to disk and opens them at once. Each loader sets the connection, DBVersion and
 * Ready before reporting success. Until Ready is set, the public query methods log an error and
 * return null or default. Gesture combines one DBData row with its category, synonym rows and
 * composition rows.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using TenEyes;
using PRIBEVIA;
using UnityEngine;
using SQLite4Unity3d;
using System.Linq;
using System.Linq.Expressions;
using System.IO;
using UnityEngine.Networking;
using Unity.VisualScripting;

namespace PRIBEVIA
{
	/// <summary>
	/// Owns one SQLite connection and a helper GameObject used only to run coroutines; Dispose
	/// releases both.
	/// </summary>
	public class DatabaseHandler : IDisposable
	{
		public static readonly string RemoteDataPath = "https://content-server.example/";

		public string DatabaseName { get; private set; }
		public string DBVersion { get; private set; } = "-1";
		public bool Ready { get; private set; }

		SQLiteConnection _connection;
		public event Action<DatabaseHandler> OnDBLoaded;
		public event Action<string> OnDBLoadingError;

		Coroutine webCallCoroutine = null;
		CoroutineRunner coroutineHandler;
				
		public DatabaseHandler()
		{
			// A plain class cannot start coroutines, so a MonoBehaviour on a new GameObject does
			// it for this handler.
			GameObject coroutineHandlerobj = new GameObject("DatabaseHandlerCoroutineHandler");
			coroutineHandler = coroutineHandlerobj.AddComponent<CoroutineRunner>();
			// DontDestroyOnLoad is only allowed in play mode, so in edit mode the helper object is
			// left as an ordinary scene object.
			if (Application.isPlaying)
			{
				GameObject.DontDestroyOnLoad(coroutineHandlerobj);
			}
		}
		
		public void Init(string databaseName)
		{
			// DatabaseName is overwritten even when the Ready check below then returns early.
			DatabaseName = databaseName;

			// init check
			if (Ready)
			{
				Debug.LogWarning("DatabaseHandler.Init(): already initialized, do nothing!");
				return;
			}

			// A second call made before the first download finishes stops the earlier coroutine,
			// so only one run goes on to open a connection.
			if (webCallCoroutine != null)
			{
				coroutineHandler.StopCoroutine(webCallCoroutine);
			}
			// maybe something severe went wrong with the coroutine handler
			if (coroutineHandler == null)
			{
				Debug.Log("Handler is null!");
			}

			// this operation is asynchronous
			webCallCoroutine = coroutineHandler.StartCoroutine(
				InitDatabaseFromWebAsync(databaseName, (bool success) =>
				{
					if(!success)
					{
						OnDBLoadingError?.Invoke("Error loading database from web with id: " + databaseName);
					}
					else
					{
						OnDBLoaded?.Invoke(this);
					}
				}
			));
		}

		public void Init(string databaseName, TextAsset databaseContent)
		{
			DatabaseName = databaseName;

			// init check
			if (Ready)
			{
				Debug.LogWarning("DatabaseHandler.Init(): already initialized, do nothing!");
				return;
			}

			// this operation is synchronous
			string databasePath = Application.persistentDataPath + "/" + databaseName + ".db";
			// File.Create overwrites any file of the same name, so the given asset always replaces
			// a cached copy.
			using (var stream = File.Create(databasePath))
			{
				stream.Write(databaseContent.bytes, 0, databaseContent.bytes.Length);
			}

			_connection = new SQLiteConnection(databasePath);

			// Ready must be set before GetTable is called below, because GetTable returns null
			// while Ready is false.
			Ready = true;

			var version = GetTable<DBVersion>().FirstOrDefault();
			// An empty version table gives "0.0" instead of null.
			DBVersion = version != null ? version.version : "0.0";
			Debug.Log("Loaded Database Version: " + DBVersion);

			OnDBLoaded?.Invoke(this);
		}

		public void Dispose()
		{
			// release db connection
			if (_connection != null)
			{
				_connection.Dispose();
				_connection = null;
			}

			if (coroutineHandler != null && Application.isPlaying) {
				GameObject.DestroyImmediate(coroutineHandler.gameObject);
			}
		}

		void InitDatabaseFromAddressablesAsync(string databaseName, Action<bool> onFinished)
		{
			// The asset is looked up by databaseName, but the file on disk is named after the
			// loaded asset's own name.
			CoreData.Instance.Addressables.LoadAsset<TextAsset>(databaseName, (TextAsset result) =>
			{
				if (result == null) {
					onFinished?.Invoke(false);
					return;
				}
                string databasePath = Application.persistentDataPath + "/" + result.name + ".db";                
                using (var stream = File.Create(databasePath))
                {
                    stream.Write(result.bytes, 0, result.bytes.Length);
                }
				Debug.Log(databasePath);
				_connection = new SQLiteConnection(databasePath);

                Ready = true;

                var version = GetTable<DBVersion>().FirstOrDefault();
                DBVersion = version != null ? version.version : "0.0";
                Debug.Log("Loaded Database Version: " + DBVersion);
                onFinished?.Invoke(true);
            });
        }
		
		/// <summary>
		/// Worked case: a cached version text "1.2" and a server answer "1.5" trigger a download,
		/// and DBVersion becomes "1.5". A server answer "1.0" with the cache file present opens the
		/// cache. Failed version requests count as "0", so with a cache the cached file is kept.
		/// </summary>
		IEnumerator InitDatabaseFromWebAsync(string databaseName, Action<bool> onFinished)
		{
			string backupPath = Application.streamingAssetsPath + "/" + databaseName + ".db";
			string localDatabasePath = Application.persistentDataPath + "/" + databaseName + ".db";
			string localDatabaseVersionPath = Application.persistentDataPath + "/" + databaseName + "version.txt";

			DBVersion localVersion = new DBVersion();
			// Stands for "no version known" when no version file has been written yet.
			localVersion.version = 0.0f.ToString();
			// Get the local database version
			if (File.Exists(localDatabaseVersionPath))
			{
				localVersion.version = File.ReadAllText(localDatabaseVersionPath);
			}

			DBVersion webVersion = new DBVersion();
			webVersion.version = 0.0f.ToString();

			// Get the version from the web
			using (UnityWebRequest request = UnityWebRequest.Get(RemoteDataPath + databaseName + "version.txt"))
			{
				// Set a timeout in seconds
				request.timeout = 7;
				// Yielding hands control back to Unity until the request finishes or reaches the
				// 7-second timeout.
				yield return request.SendWebRequest();
				// A version response counts as usable only on HTTP 200 without a protocol error; any
				// other status, or a connection error, leaves the web version at "0".
				if (request.result == UnityWebRequest.Result.ConnectionError || !(request.result != UnityWebRequest.Result.ProtocolError && request.responseCode == 200))
				{
					Debug.LogWarning("Cannot get database version from webserver");
				}
				else
				{
                    webVersion.version = request.downloadHandler.text;
				}
			}

			Debug.Log("Local database version: " + localVersion.version + "; web database version: " + webVersion.version);

			// Do a simple version check to see if the local database is up-to-date
			float localVersionMajor = float.Parse(localVersion.version);
			float webVersionMajor = float.Parse(webVersion.version);

			string path = localDatabasePath;

			// just for testing purposes
			if (localVersionMajor == 0.0f && webVersionMajor == 0.0f)
			{
				// Both versions are zero only when no version file exists and the server gave no
				// usable answer. The bundled copy is then opened, even if a cached file exists.
				path = backupPath;
			}
			else if (webVersionMajor <= localVersionMajor && File.Exists(localDatabasePath))
			{
				path = localDatabasePath;
			}
			else
			{
				// Get the database from the web
				using (UnityWebRequest request2 = UnityWebRequest.Get(RemoteDataPath + databaseName + ".db"))
				{
					// Set a timeout in seconds
					request2.timeout = 7; 
					yield return request2.SendWebRequest();

					// A failed download leaves localVersion unchanged; the cache file is used if
					// there is one, else the bundled database.
					if (request2.result == UnityWebRequest.Result.ConnectionError || !(request2.result != UnityWebRequest.Result.ProtocolError && request2.responseCode == 200))
					{
						Debug.LogWarning("Cannot get database from webserver");
					}
					else
					{
						// The downloaded bytes replace the cached file before the version text is
						// updated, so the version file is only written after the data.
						using (var stream = File.Create(localDatabasePath))
						{
							stream.Write(request2.downloadHandler.data, 0, request2.downloadHandler.data.Length);
						}
						// Stores the parsed float, so a server text such as "1.50" is saved as
						// "1.5", while DBVersion below keeps the raw server text.
						File.WriteAllText(localDatabaseVersionPath, webVersionMajor.ToString());
						localVersion = webVersion;
					}
				}
				// After a failed download this chooses the older cache if one exists, else the
				// bundled copy.
				path = File.Exists(localDatabasePath) ? localDatabasePath : backupPath;
			}
			// create database connection
			_connection = new SQLiteConnection(path);
			// Unlike the TextAsset loader, the version comes from the version text file or the
			// server, not from the DBVersion table.
			DBVersion = localVersion.version;
			Ready = true;
			Debug.Log(path);
			Debug.Log("Loaded Database Version: " + DBVersion);
			onFinished?.Invoke(true);
		}

		/// <summary>
		/// Returns the library's table query, so rows are read only when the result is enumerated.
		/// </summary>
		public IEnumerable<T> GetTable<T>() where T : new()
		{
			if (!Ready)
			{
				Debug.LogError("DatabaseHandler.GetTable(): invoking method of uninitialized database handler!");
				return null;
			}

			return _connection.Table<T>();
		}

		public IEnumerable<T> GetTable<T>(Expression<Func<T, bool>> whereExpression) where T : new()
		{
			if (!Ready)
			{
				Debug.LogError("DatabaseHandler.GetTable(): invoking method of uninitialized database handler!");
				return null;
			}

			// The expression is translated by the SQLite library into a WHERE clause instead of
			// being filtered in memory.
			return _connection.Table<T>().Where(whereExpression);
		}

		/// <summary>
		/// custom query in sqlite-format
		/// </summary>
		public IEnumerable<T> Query<T>(string query) where T : new()
		{
			if (!Ready)
			{
				Debug.LogError("DatabaseHandler.Query(): invoking method of uninitialized database handler!");
				return null;
			}

			List<T> output = new List<T>();
			// On a query error the message is logged and an empty list is returned, so callers see
			// the same result as a query that matched no rows.
			try
			{
				output = _connection.Query<T>(query);
			}
			catch (Exception e)
			{
				Debug.LogError("DatabaseHandler: cannot query: " + query + "; error: "+e.Message);
			}
			return output;
		}

		/// <summary>
		/// Has no Ready check of its own; every caller in this class performs it first. Values in
		/// args bind to the ? placeholders in order.
		/// </summary>
		IEnumerable<T> QueryWithArgs<T>(string query, params object[] args) where T : new()
		{
			List<T> output = new List<T>();
			try
			{
				output = _connection.Query<T>(query, args);
			}
			catch (Exception e)
			{
				Debug.LogError("DatabaseHandler: cannot query: " + query + "; error: " + e.Message);
			}
			return output;
		}

		public T GetItem<T>(int primaryKey) where T : new()
		{
			if (!Ready)
			{
				Debug.LogError("DatabaseHandler.GetItem(): invoking method of uninitialized database handler!");
				return default;
			}

			// Looks the row up by its mapped primary key column.
			return _connection.Find<T>(primaryKey);
		}

		public IEnumerable<T> GetItems<T>(int id, string idName) where T : new()
		{
			if (!Ready)
			{
				Debug.LogError("DatabaseHandler.GetItems(): invoking method of uninitialized database handler!");
				return null;
			}

			// The mapping supplies the table name the SQLite library derived from T, so callers
			// pass only the column name.
			var mapping = _connection.GetMapping<T>();

			// Example: column "category" on DBData gives select * from "DBData" where "category" =
			// ? with the id bound as the only argument. The column name is inserted into the text;
			// only the value is bound.
			var query = string.Format("select * from \"{0}\" where \"{1}\" = ?", mapping.TableName, idName);
			return QueryWithArgs<T>(query, id);
		}

		public IEnumerable<T> GetItems<T>(string text, string idName) where T : new()
		{
			if (!Ready)
			{
				Debug.LogError("DatabaseHandler.GetItems(): invoking method of uninitialized database handler!");
				return null;
			}

			var mapping = _connection.GetMapping<T>();

			var query = string.Format("select * from \"{0}\" where \"{1}\" = ?", mapping.TableName, idName);
			return QueryWithArgs<T>(query, text);
		}

		public IEnumerable<T> GetItems<T>(int[] ids, string idName, bool distinct = true) where T : new()
		{
			if (!Ready)
			{
				Debug.LogError("DatabaseHandler.GetItems(): invoking method of uninitialized database handler!");
				return null;
			}

			List<T> result = new List<T>();

			// Returning before building the query avoids a statement ending in a bare "where".
			if (ids.Length == 0)
			{
				return result;
			}

			if (distinct)
			{
				// Example: ids {3, 5, 3} become {3, 5}, giving two placeholders instead of three.
				ids = ids.Distinct().ToArray();
			}
				
			var mapping = _connection.GetMapping<T>();
			var query = string.Format("select * from \"{0}\" where ", mapping.TableName);
			List<object> args = new List<object>();

			// Builds one equality test per id joined by "or", so {3, 5} gives "col" = ? or "col" =
			// ? with arguments 3 and 5. The query has no ORDER BY, so row order does not follow
			// the order of ids.
			for (int i = 0; i < ids.Length; ++i)
			{
				query += string.Format("\"{0}\" = ?", idName);
				args.Add(ids[i]);
				if (i + 1 != ids.Length)
				{
					query += " or ";
				}
			}
			
			return QueryWithArgs<T>(query, args.ToArray());
		}

		/// <summary>
		/// Same as the int[] overload, but binds text values.
		/// </summary>
		public IEnumerable<T> GetItems<T>(string[] texts, string idName, bool distinct = true) where T : new()
		{
			if (!Ready)
			{
				Debug.LogError("DatabaseHandler.GetItems(): invoking method of uninitialized database handler!");
				return null;
			}

			List<T> result = new List<T>();

			if (texts.Length == 0)
			{
				return result;
			}

			if (distinct)
			{
				texts = texts.Distinct().ToArray();
			}

			var mapping = _connection.GetMapping<T>();
			var query = string.Format("select * from \"{0}\" where ", mapping.TableName);
			List<object> args = new List<object>();

			for (int i = 0; i < texts.Length; ++i)
			{
				query += string.Format("\"{0}\" = ?", idName);
				args.Add(texts[i]);
				if (i + 1 != texts.Length)
				{
					query += " or ";
				}
			}

			return QueryWithArgs<T>(query, args.ToArray());
		}
	}

	/// <summary>
	/// Row of the category table; the static AllGesturesCategory is built in code and represents
	/// every gesture rather than one stored category.
	/// </summary>
	public class DBCategory : IDBEntry
	{
		public static DBCategory AllGesturesCategory = new DBCategory() { categoryName = "Alle Gebärden A-Z", parentCategory = string.Empty, id = "alle_gebaerden", parentCatID = string.Empty };

		private string formattedName;

		// the full category name (we are using titles here)
		public string categoryName { get; set; }
		// the parent category title
		public string parentCategory { get; set; }
		// the database category id
		public string id { get; set; }
		// the database parent category id
		public string parentCatID { get; set; }
		// the sign-for-category image id
		public string symbol_for_sign { get; set; }

		// returns formatted category name
		public string FormattedName
		{
			get
			{
				return categoryName;
			}
		}
		// checks if this category represents the "all gestures" category
		public bool IsAllGestures
		{
			get
			{
				// Compares ids only, so any category whose id matches the built-in one counts as
				// the all-gestures category.
				return id == AllGesturesCategory.id;
			}
		}
		// the image id for a metacom graphic
		public string MetacomImageID
		{
			// Example: id "abc" gives "abc_kategorie_mtc".
			get { return id + "_kategorie_mtc"; }
		}
		// the image id for a category sign
		public string SignImageID
		{
			// Uses symbol_for_sign when it is set and falls back to the category id otherwise, so
			// id "abc" without a symbol gives "abc_img".
			get { return (symbol_for_sign == null ? id : symbol_for_sign) + "_img"; }
		}

		// checks for validity
		public bool Valid
		{
			get
			{
				// check for invalid/empty values
				return !string.IsNullOrEmpty(categoryName) && !string.IsNullOrEmpty(id);
			}
		}
		// if this is a highest category, there is no parent and thus no parent ID
		public bool IsHighestCategory
		{
			get
			{
				return string.IsNullOrEmpty(parentCatID);
			}
		}
		
		/// <summary>
		/// Removes only the space character; tabs and other whitespace stay.
		/// </summary>
		public void RemoveWhitespaces()
		{
			id = id.Replace(" ", "");
			parentCatID = parentCatID.Replace(" ", "");
		}
	}

	/// <summary>
	/// Row linking a data entry to one of its parts; compositionOrderNumber sets the position of
	/// that part.
	/// </summary>
	public class DBCompositions : IDBEntry
	{

		public string dbDataID { get; set; }
		public string compositionID { get; set; }
		public int compositionOrderNumber { get; set; }

		// checks for validity
		public bool Valid
		{
			get
			{
				// check for invalid/empty values
				return !string.IsNullOrEmpty(dbDataID) && !string.IsNullOrEmpty(compositionID);
			}
		}

		public void RemoveWhitespaces()
		{
			dbDataID = dbDataID.Replace(" ", "");
			compositionID = compositionID.Replace(" ", "");
		}
	}

	public class DBData : IDBEntry
	{
		private string formattedName;

		[PrimaryKey]
		public string id { get; set; }
		public string name { get; set; }
		public string category { get; set; }
		public string type { get; set; }
		public string holdback { get; set; }

		// checks if the element has a category
		public bool HasCategory
		{
			get { return !string.IsNullOrEmpty(category); }
		}
		// checks if the element is held back
		public bool Holdback
		{
			get
			{
				// Any non-empty text in the holdback column marks the entry, whatever its content.
				return !string.IsNullOrEmpty(holdback);
			}
		}

		// returns formatted name
		public string FormattedName
		{
			get { return name; }
		}

		// checks for validity
		public bool Valid
		{
			get
			{
				// check for invalid/empty values
				return !string.IsNullOrEmpty(id);
			}
		}

		public void RemoveWhitespaces()
		{
			id = id.Replace(" ", "");
			// Strips spaces from id and category; name is not changed.
			category = category.Replace(" ", "");
		}
	}

	/// <summary>
	/// Row linking two data ids as synonyms.
	/// </summary>
	public class DBSynonyms : IDBEntry
	{
		public string dbID { get; set; }
		public string dbID2 { get; set; }

		// checks for validity
		public bool Valid
		{
			get
			{
				// check for invalid/empty values
				return !string.IsNullOrEmpty(dbID) && !string.IsNullOrEmpty(dbID2);
			}
		}

		public void RemoveWhitespaces()
		{
			dbID = dbID.Replace(" ", "");
			dbID2 = dbID2.Replace(" ", "");
		}
	}

	/// <summary>
	/// Maps the version table; loaders read only its first row.
	/// </summary>
	public class DBVersion
	{
		public string version { get; set; }
	}

	/////////////////////////////////////////////////////////////////

	public class Gesture
	{
		/// <summary>
		/// database object representing the recent gesture
		/// </summary>
		public DBData GestureData { get; private set; }
		/// <summary>
		/// database object representing the category of the recent gesture
		/// </summary>
		public DBCategory Category { get; private set; }
		/// <summary>
		/// all synonyms of the gesture
		/// </summary>
		public List<string> Synonyms { get; private set; } = new List<string>();
		/// <summary>
		/// all compositions of the gesture
		/// </summary>
		public List<Pair<string, int>> Compositions { get; private set; } = new List<Pair<string, int>>();

		// check if the current gesture has synonyms and/or compositions
		public bool HasSynonyms{ get { return Synonyms.Count > 0; } }
		public bool HasCompositions { get { return Compositions.Count > 0; } }
		// returns whether the gesture is of PMS or Alphabet category
		public bool IsPMS { get { return Category.id == "pms"; } }
		public bool IsAlphabet { get { return Category.id == "buchstaben"; } }

		public GestureType Type { get; private set; }

		// general image placeholder image id
		public static string PlaceholderImageID { get { return "placeholder_sign_img"; } }

		public string VideoID { get { return GestureData.id + "_vid"; } }
		public string AudioID { get { return GestureData.id + "_aud_de"; } }
		public string MetacomID { get { return GestureData.id + "_mtc"; } }
		public string ImageID { get { return GestureData.id + "_img"; } }
		public string ZoomID { get { return GestureData.id + "_zoom"; } }

		/// <summary>
		/// Takes the rows already selected for this gesture; it does not query the database itself.
		/// </summary>
		public Gesture(DBData data, DBCategory categoryData, IEnumerable<DBSynonyms> synonyms, IEnumerable<DBCompositions> compositions)
		{
			GestureData = data;
			Category = categoryData;

			// The lists are freshly created by their initializers, so clearing them here leaves
			// them empty either way.
			Synonyms.Clear();
			Compositions.Clear();

			// save synonym ids
			foreach (var synonymData in synonyms)
			{
				// Keeps the dbID2 side of each row, skipping repeats and rows that link an id to
				// itself.
				if (!Synonyms.Contains(synonymData.dbID2) && synonymData.dbID != synonymData.dbID2)
				{
					Synonyms.Add(synonymData.dbID2);
				}
			}

			// save compositions
			foreach (var compositionData in compositions)
			{
				var comp = new Pair<string, int>(compositionData.compositionID, compositionData.compositionOrderNumber);
				// Duplicates are skipped as far as Pair's equality considers two pairs equal.
				if (!Compositions.Contains(comp))
				{
					Compositions.Add(comp);
				}
			}

			// sort compositions by their respective orderNumber so the sorting will be consistent
			Compositions = Compositions.OrderBy(c => c.Second).ToList();
			
			// "S" or "s" gives Sentence, "C" or "c" gives Complex, and any other value, including
			// null, gives Default.
			Type = data.type == "S" || data.type == "s" ? GestureType.Sentence : (data.type == "C" || data.type == "c" ? GestureType.Complex : GestureType.Default);
		}
	}
}
