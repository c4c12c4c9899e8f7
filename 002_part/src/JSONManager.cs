/*
 * Loads one of a fixed set of JSON files from Unity's streaming assets folder and offers typed
 * readers over the parsed tree. GetJSONData runs as a coroutine: it picks a file name from
 * JSONFiles, waits for the request, parses the text into jsonObject and then raises
 * De_jsonDataIsReady, after which the getters can read the data. Each getter looks up a field on
 * that root object or on a JSONObject the caller passes in. It then turns the field's number,
 * string, bool, list or keyed children into plain C# values, lists and dictionaries. Many getters
 * store the looked-up field in the shared tempJsonObject, so that field reflects only the most
 * recent call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class JSONManager
{

	public enum JSONFiles
	{

		difficultySettings,
		idleSettings,
		languageEnglish,
		languagePortuguese

	}

	/// <summary>
	/// Raised once the file text has been read and parsed. It is invoked without a null check, so a
	/// handler must be assigned before GetJSONData completes successfully.
	/// </summary>
	public delegate void jsonDataIsReady();
	public jsonDataIsReady De_jsonDataIsReady;

	public string jsonString;

	/// <summary>
	/// Root of the parsed document and the default lookup target for every getter not given an
	/// external object. The parameterless constructor leaves it null, so GetJSONData or the string
	/// constructor must run before getters read the root.
	/// </summary>
	private JSONObject jsonObject;
	/// <summary>
	/// Scratch slot for the field most recently looked up. Most getters overwrite it, and it is
	/// reset to an empty object whenever a document is parsed.
	/// </summary>
	private JSONObject tempJsonObject;

	public JSONManager() { }

	/// <summary>
	/// Parses the given text at once, so the getters work without loading a file.
	/// </summary>
	public JSONManager(string json)
	{

		jsonObject = new JSONObject(json);
		tempJsonObject = new JSONObject();
	}

	/// <summary>
	/// Builds the streaming assets folder path with a trailing slash; the filename argument does
	/// not enter the result.
	/// </summary>
	public string GetStreamingAssetsFile(string filename){
		
		string file_path = Application.streamingAssetsPath + "/";

		return file_path;
	}

	public IEnumerator GetJSONData (JSONFiles file)
	{
		// Maps the requested file to a base name. languageEnglish and languagePortuguese pick
		// their own files, and every other value, difficultySettings included, falls back to
		// "gameData". For example, languagePortuguese reads "languagePtbr.json" from the streaming
		// assets folder.
		string fileString = "gameData";

		if (file == JSONFiles.idleSettings)
		{

			fileString = "gameData";

		}
		else
		{

			if (file == JSONFiles.languageEnglish)
			{
				
				fileString = "languageEng";

			}
			else
			{
				
				if (file == JSONFiles.languagePortuguese)
				{
					
					fileString = "languagePtbr";

				}
				else
				{

					fileString = "gameData";

				}

			}

		}

        string path = GetStreamingAssetsFile(fileString + ".json");
		// The legacy WWW request both reads the file and, after the yield, exposes its text and
		// error.
		WWW data = new WWW (Application.streamingAssetsPath + "/" + fileString + ".json");

		// Yielding the request suspends the coroutine until the download finishes, so the caller
		// must start this with StartCoroutine rather than call it directly.
		yield return data;

		// Only an empty error counts as success. On failure the message is logged, the previous
		// jsonObject stays in place and the ready callback is not raised.
		if (string.IsNullOrEmpty (data.error))
		{

			jsonString = data.text;
			// The root is replaced and the scratch object reset before the callback fires, so
			// handlers can already read the new data.
			jsonObject = new JSONObject(jsonString);
			tempJsonObject = new JSONObject();
			De_jsonDataIsReady();

		}
		else
		{

			Debug.Log ("error reading json: " + data.error);

		}

	}
		
	/// <summary>
	/// Walks the tree depth-first and logs it. Objects log each key before recursing into its
	/// value, arrays recurse into each element, and leaves log their value by type. keys and list
	/// are parallel, so index i pairs a key with its value.
	/// </summary>
	private void accessData(JSONObject obj)
	{

		switch (obj.type)
		{

		case JSONObject.Type.OBJECT:
			for (int i = 0; i < obj.list.Count; i++)
			{

				string key = obj.keys[i];
				JSONObject j = obj.list[i];
				Debug.Log("key: " + key);
				accessData(j);

			}
			break;

		case JSONObject.Type.ARRAY:
			foreach (JSONObject j in obj.list)
			{

				accessData(j);

			}
			break;

		case JSONObject.Type.STRING:
			Debug.Log("string: " + obj.str);
			break;

		case JSONObject.Type.NUMBER:
			Debug.Log("number: " + obj.n);
			break;

		case JSONObject.Type.BOOL:
			Debug.Log("bool: " + obj.b);
			break;

		case JSONObject.Type.NULL:
			Debug.Log("NULL");
			break;

		}

	}

	/// <summary>
	/// Checks externalJsonObject when one is given and the root otherwise. The same null-means-root
	/// rule holds for every getter with an externalJsonObject parameter.
	/// </summary>
	public bool HasField(string fieldName, JSONObject externalJsonObject = null){

		bool hasField = false;

		if (externalJsonObject == null) {
			hasField = jsonObject.HasField (fieldName);
		} else {
			hasField = externalJsonObject.HasField (fieldName);
		}

		return hasField;
	}

	public string GetStringField(string fieldName, JSONObject externalJsonObject = null){

		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);

		}
			

		string retorno_field = tempJsonObject.str;
		return retorno_field;
	}

	/// <summary>
	/// Returns the field node itself for further lookups, for example as the externalJsonObject of
	/// another getter.
	/// </summary>
	public JSONObject GetJSONObject(string fieldName, JSONObject externalJsonObject = null){

		if (externalJsonObject == null) {

			tempJsonObject = jsonObject.GetField (fieldName);

		} else {

			tempJsonObject = externalJsonObject.GetField (fieldName);

		}
			
		return tempJsonObject;
	}

	public string GetJSONString (string fieldName, JSONObject externalJsonObject = null)
	{
		
		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);

		}
			
		// Uses the field's ToString form instead of its str value, unlike GetStringField.
		string retorno_field = tempJsonObject.ToString ();

		return retorno_field;
	}

	public int GetIntField(string fieldName, JSONObject externalJsonObject = null){

		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);

		}
			
		// The number is cast to int, truncating toward zero: 3.7 gives 3 and -2.5 gives -2.
		int retorno_field = (int)tempJsonObject.n;
		return retorno_field;
	}

	/// <summary>
	/// Reads only the root object and uses the field's f value, whereas GetDoubleField reads n.
	/// </summary>
	public float GetFloatField(string fieldName){

		tempJsonObject = jsonObject.GetField (fieldName);
		float retorno_field = tempJsonObject.f;
		return retorno_field;
	}

	public double GetDoubleField(string fieldName, JSONObject externalJsonObject = null){

		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {

			tempJsonObject = externalJsonObject.GetField (fieldName);

		}

		double retorno_field = tempJsonObject.n;
		return retorno_field;
	}

	public bool GetBoolField(string fieldName, JSONObject externalJsonObject = null){

		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);

		}
			
		bool retorno_field = tempJsonObject.b;
		return retorno_field;
	}

	/// <summary>
	/// The constraint only requires IConvertible, so the enum check happens at run time and throws
	/// ArgumentException for types such as int.
	/// </summary>
	public T GetEnumField<T> (string fieldName, JSONObject externalJsonObject = null) where T : System.IConvertible {

		if (!typeof(T).IsEnum) {
			throw new System.ArgumentException ("Not Enum : " + typeof(T));
		}

		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);

		}
			
		// The number is truncated to int and mapped with Enum.ToObject, which also accepts values
		// with no named member. A JSON 2 yields the member whose value is 2, or an unnamed value
		// of T if none has it.
		object retorno_field = System.Enum.ToObject(typeof(T), (int)tempJsonObject.n);

		return (T)retorno_field;
	}

	public List<T> GetEnumList<T> (string fieldName, JSONObject externalJsonObject = null) where T : System.IConvertible {

		if (!typeof(T).IsEnum) {
			throw new System.ArgumentException("Not Enum : " + typeof(T));
		}

		List<T> returnList = new List<T> ();

		// Reuses GetIntList, so each element is truncated to int the same way before being mapped
		// to T.
		List<int> intList = GetIntList(fieldName, externalJsonObject);

		foreach (int item in intList) {

			T _enum = (T)System.Enum.ToObject (typeof(T), item);
			returnList.Add (_enum);

		}

		return returnList;
	}

	public List<T> GetStringEnumList<T> (string fieldName, JSONObject externalJsonObject = null) where T : System.IConvertible {

		if (!typeof(T).IsEnum) {
			throw new System.ArgumentException("Not Enum : " + typeof(T));
		}

		List<T> returnList = new List<T> ();

		List<string> tempStringList = GetStringList (fieldName, externalJsonObject);

		foreach (string item in tempStringList) {

			// Elements are matched by member name with Enum.Parse, which is case-sensitive here
			// and throws ArgumentException for a name T does not define.
			T _enum = (T)System.Enum.Parse(typeof(T), item);
			returnList.Add (_enum);

		}

		return returnList;
	}

	public List<JSONObject> GetJObjectList (string fieldName, JSONObject externalJsonObject = null){

		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);

		}
			
		// Returns the node's list without converting its elements.
		return tempJsonObject.list;
	}

	public List<string> GetStringList (string fieldName, JSONObject externalJsonObject = null){

		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);

		}
			
		List<JSONObject> tempList = tempJsonObject.list;

		List<string> retorno_lista = new List<string> ();

		for (int i = 0; i < tempList.Count; i++) {
			retorno_lista.Add (tempList [i].str);
		}

		return retorno_lista;
	}

	public List<int> GetIntList (string fieldName, JSONObject externalJsonObject = null){
		
		// A local holds the field instead of tempJsonObject, so this method leaves the shared
		// field unchanged. GetEnumList and GetDictionaryOfIntList call it.
		JSONObject _tempJsonObject = null;
		
		if (externalJsonObject == null) {
			
			_tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			_tempJsonObject = externalJsonObject.GetField (fieldName);

		}

		List<JSONObject> tempList = _tempJsonObject.list;

		List<int> retorno_lista = new List<int> ();

		for (int i = 0; i < tempList.Count; i++) {
			// Each element's number is truncated to int: [1.9, -1.9] becomes [1, -1].
			retorno_lista.Add ((int)tempList [i].n);
		}

		return retorno_lista;
	}

	public List<double> GetDoubleList (string fieldName, JSONObject externalJsonObject = null){

		JSONObject _tempJsonObject = null;

		if (externalJsonObject == null) {

			_tempJsonObject = jsonObject.GetField (fieldName);

		} else {

			_tempJsonObject = externalJsonObject.GetField (fieldName);

		}

		List<JSONObject> tempList = _tempJsonObject.list;

		List<double> retorno_lista = new List<double> ();

		for (int i = 0; i < tempList.Count; i++) {
			retorno_lista.Add (tempList [i].n);
		}

		return retorno_lista;
	}

	/// <summary>
	/// Reads only the root and takes each element's f value.
	/// </summary>
	public List<float> GetFloatList (string fieldName){

		tempJsonObject = jsonObject.GetField (fieldName);
		List<JSONObject> tempList = tempJsonObject.list;

		List<float> retorno_lista = new List<float> ();

		for (int i = 0; i < tempList.Count; i++) {
			retorno_lista.Add (tempList [i].f);
		}

		return retorno_lista;
	}

	public List<bool> GetBoolList (string fieldName, JSONObject externalJsonObject = null){
			
		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);

		}

		List<JSONObject> tempList = tempJsonObject.list;

		List<bool> retorno_lista = new List<bool> ();

		for (int i = 0; i < tempList.Count; i++) {
			retorno_lista.Add (tempList [i].b);
		}

		return retorno_lista;
	}

	/// <summary>
	/// Expects the field to be an array of objects whose values are number arrays, and turns each
	/// object into one dictionary. For example, [{"a":[1,2]},{"b":[3]}] gives two dictionaries,
	/// {a:[1,2]} and {b:[3]}.
	/// </summary>
	public List<Dictionary<string, List<int>>> GetMultiLevelList (string fieldName){
	
		tempJsonObject = jsonObject.GetField (fieldName);
		List<JSONObject> tempList = tempJsonObject.list;
		List<Dictionary<string, List<int>>> retorno_lista = new List<Dictionary<string, List<int>>> ();

		int listCount = tempList.Count;

		for (int i = 0; i < listCount; i++) {
	
			int keyCount = tempList [i].keys.Count;

			Dictionary<string, List<int>> dic = new Dictionary<string, List<int>> ();
			// The dictionary is added to the list before it is filled, so retorno_lista[i] below
			// is this same dictionary.
			retorno_lista.Add (dic);

			for (int j = 0; j < keyCount; j++) {
			
				string EPlantType = tempList [i].keys [j];
				List<int> listaTempPlantType = ConvertJSONObjectToIntList (tempList [i].list [j].list);
				// Dictionary.Add throws ArgumentException if an object repeats a key.
				retorno_lista [i].Add (EPlantType, listaTempPlantType);

			}
		}

		return retorno_lista;
	}

	/// <summary>
	/// Same shape as GetMultiLevelList but with single numbers as values: [{"hp":10,"atk":2.8}]
	/// gives [{hp:10, atk:2}] after truncation.
	/// </summary>
	public List<Dictionary<string, int>> GetListWithDictionary (string fieldName){

		tempJsonObject = jsonObject.GetField (fieldName);
		List<JSONObject> tempList = tempJsonObject.list;
		List<Dictionary<string, int>> returnList = new List<Dictionary<string, int>> ();

		int listCount = tempList.Count;

		for (int i = 0; i < listCount; i++) {

			int keyCount = tempList [i].keys.Count;
			Dictionary<string, int> dic = new Dictionary<string, int> ();
			returnList.Add (dic);

			for (int j = 0; j < keyCount; j++) {

				string key = tempList [i].keys [j];
				int value = (int)tempList [i].list [j].n;
				returnList [i].Add (key, value);

			}

		}

		return returnList;
	}

	/// <summary>
	/// Works like GetListWithDictionary but takes each value's str instead of a number.
	/// </summary>
	public List<Dictionary<string, string>> GetListWithDictionaryOfStrings (string fieldName){

		tempJsonObject = jsonObject.GetField (fieldName);
		List<JSONObject> tempList = tempJsonObject.list;
		List<Dictionary<string, string>> returnList = new List<Dictionary<string, string>> ();

		int listCount = tempList.Count;

		for (int i = 0; i < listCount; i++) {

			int keyCount = tempList [i].keys.Count;
			Dictionary<string, string> dic = new Dictionary<string, string> ();
			returnList.Add (dic);

			for (int j = 0; j < keyCount; j++) {

				string key = tempList [i].keys [j];
				string value = tempList [i].list [j].str;
				returnList [i].Add (key, value);

			}

		}

		return returnList;
	}

	/// <summary>
	/// Turns an object of number arrays into a dictionary: {"x":[1,2],"y":[3]} gives {x:[1,2],
	/// y:[3]}. Each inner list comes from calling GetIntList with the key and this object as the
	/// lookup target.
	/// </summary>
	public Dictionary<string,List<int>> GetDictionaryOfIntList (string fieldName, JSONObject jsonObjectParam = null){

		JSONObject _tempJsonObject = null;

		if (jsonObjectParam == null) {
			_tempJsonObject = jsonObject.GetField (fieldName);
		} else if (jsonObjectParam != null) {
			_tempJsonObject = jsonObjectParam.GetField (fieldName);
		}

		Dictionary<string,List<int>> returnDic = new Dictionary <string,List<int>>();

		int keyCount = _tempJsonObject.keys.Count;

		for (int i = 0; i < keyCount; i++) {
			returnDic.Add (_tempJsonObject.keys [i], GetIntList(_tempJsonObject.keys [i], _tempJsonObject));
		}

		return returnDic;
	}

	public Dictionary<string,Dictionary<string, List<int>>> GetDictionaryOfDictionaryOfIntList (string fieldName, JSONObject jsonObjectParam = null){

		Dictionary<string, JSONObject> tempDic_JsonObject = GetDicionaryOfJSONObject (fieldName, jsonObject);
		Dictionary<string, Dictionary<string, List<int>>> returnDic = new Dictionary <string,Dictionary<string, List<int>>>();

		foreach (KeyValuePair<string, JSONObject> item in tempDic_JsonObject) {
			// Only the first key of each entry's object is used. For {"A":{"inner":{"p":[1]}}}
			// under fieldName, entry A's first key is "inner", giving {A:{p:[1]}}. An entry whose
			// object has no keys makes keys[0] throw ArgumentOutOfRangeException.
			returnDic.Add (item.Key, GetDictionaryOfIntList(item.Value.keys[0], item.Value));
		}
			
		return returnDic;
	}

	/// <summary>
	/// Reads only the root. Each value is fetched again by key with GetField and its f is taken; a
	/// repeated key makes Add throw.
	/// </summary>
	public Dictionary <string,float> GetDictionaryOfFloat (string fieldName){

		tempJsonObject = jsonObject.GetField (fieldName);
		Dictionary <string,float> dic = new Dictionary<string, float>();

		int keyCount = tempJsonObject.keys.Count;

		for (int i = 0; i < keyCount; i++) {

			string key = tempJsonObject.keys [i];
			dic.Add (key, tempJsonObject.GetField(key).f);
		}

		return dic;
	}

	public Dictionary <string, double> GetDictionaryOfDouble (string fieldName){

		tempJsonObject = jsonObject.GetField (fieldName);
		Dictionary <string,double> dic = new Dictionary<string, double>();

		int keyCount = tempJsonObject.keys.Count;

		for (int i = 0; i < keyCount; i++) {

			string key = tempJsonObject.keys [i];
			dic.Add (key, tempJsonObject.GetField(key).n);
		}

		return dic;
	}

	/// <summary>
	/// Works like GetDictionaryOfDouble but truncates each number to int, so 2.9 gives 2.
	/// </summary>
	public Dictionary <string,int> GetDictionaryOfInt (string fieldName){

		tempJsonObject = jsonObject.GetField (fieldName);
		Dictionary <string,int> dic = new Dictionary<string, int>();

		int keyCount = tempJsonObject.keys.Count;

		for (int i = 0; i < keyCount; i++) {

			string key = tempJsonObject.keys [i];
			dic.Add (key, (int)tempJsonObject.GetField(key).n);

		}

		return dic;
	}

	/// <summary>
	/// Takes each child's str and uses externalJsonObject when one is given.
	/// </summary>
	public Dictionary <string,string> GetDictionaryOfString(string fieldName, JSONObject externalJsonObject = null){

		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);

		}

		Dictionary <string,string> dic = new Dictionary<string, string>();

		int keyCount = tempJsonObject.keys.Count;

		for (int i = 0; i < keyCount; i++) {

			string key = tempJsonObject.keys [i];
			dic.Add (key, tempJsonObject.GetField(key).str);
			
		}

		return dic;
	}

	/// <summary>
	/// Maps each child key to its node, which lets GetCardsDic and
	/// GetDictionaryOfDictionaryOfIntList walk one level further down.
	/// </summary>
	public Dictionary <string,JSONObject> GetDicionaryOfJSONObject(string fieldName, JSONObject externalJsonObject = null){

		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);


		}

		Dictionary <string,JSONObject> dic = new Dictionary<string, JSONObject>();

		int keyCount = tempJsonObject.keys.Count;

		for (int i = 0; i < keyCount; i++) {

			string key = tempJsonObject.keys [i];
			dic.Add (key, tempJsonObject.GetField(key));

		}

		return dic;
	}

	/// <summary>
	/// Gives the same result as ConvertJSONObjectToInt: each element's n truncated to int.
	/// </summary>
	private List<int> ConvertJSONObjectToIntList (List<JSONObject> listToConvert){

		int listCount = listToConvert.Count;

		List<int> returnList = new List<int> ();

		for (int i = 0; i < listCount; i++) {
			returnList.Add ((int)listToConvert [i].n);
		}


		return returnList;
	}

	private List<long> ConvertJSONObjectToLong (List<JSONObject> listToConvert){

		int listCount = listToConvert.Count;

		List<long> returnList = new List<long> ();

		for (int i = 0; i < listCount; i++) {
			returnList.Add ((long)listToConvert [i].n);
		}

		return returnList;
	}

	/// <summary>
	/// Narrows each element's n to float, so GetListOfFloatList reads n rather than f.
	/// </summary>
	private List<float> ConvertJSONObjectToFloat (List<JSONObject> listToConvert){

		int listCount = listToConvert.Count;

		List<float> returnList = new List<float> ();

		for (int i = 0; i < listCount; i++) {
			returnList.Add ((float)listToConvert [i].n);
		}

		return returnList;
	}

	private List<double> ConvertJSONObjectToDouble (List<JSONObject> listToConvert){

		int listCount = listToConvert.Count;

		List<double> returnList = new List<double> ();

		for (int i = 0; i < listCount; i++) {
			returnList.Add ((double)listToConvert [i].n);
		}

		return returnList;
	}

	private List<int> ConvertJSONObjectToInt (List<JSONObject> listToConvert){

		int listCount = listToConvert.Count;

		List<int> returnList = new List<int> ();

		for (int i = 0; i < listCount; i++) {
			returnList.Add ((int)listToConvert [i].n);
		}

		return returnList;
	}

	/// <summary>
	/// Expects an array of number arrays: [[1,2],[3]] gives [[1,2],[3]] as floats.
	/// </summary>
	public List<List<float>> GetListOfFloatList (string fieldName){

		tempJsonObject = jsonObject.GetField (fieldName);
		List<JSONObject> tempList = tempJsonObject.list;
		List<List<float>> retorno_lista = new List<List<float>> ();

		int listCount = tempList.Count;

		for (int i = 0; i < listCount; i++) {

			retorno_lista.Add (ConvertJSONObjectToFloat (tempList[i].list));

		}

		return retorno_lista;
	}

	public List<List<double>> GetListOfDoubleList (string fieldName){

		tempJsonObject = jsonObject.GetField (fieldName);
		List<JSONObject> tempList = tempJsonObject.list;
		List<List<double>> retorno_lista = new List<List<double>> ();

		int listCount = tempList.Count;

		for (int i = 0; i < listCount; i++) {

			retorno_lista.Add (ConvertJSONObjectToDouble (tempList[i].list));

		}

		return retorno_lista;
	}

	public List<List<int>> GetListOfIntList (string fieldName, JSONObject externalJsonObject = null){

		if (externalJsonObject == null) {
			
			tempJsonObject = jsonObject.GetField (fieldName);

		} else {
			
			tempJsonObject = externalJsonObject.GetField (fieldName);

		}
			
		List<JSONObject> tempList = tempJsonObject.list;
		List<List<int>> retorno_lista = new List<List<int>> ();

		int listCount = tempList.Count;

		for (int i = 0; i < listCount; i++) {

			retorno_lista.Add (ConvertJSONObjectToInt (tempList[i].list));

		}

		return retorno_lista;
	}

	/// <summary>
	/// Takes an array-of-arrays node directly instead of a field name. GetListOfListOfListOfDouble
	/// calls it once per outer element.
	/// </summary>
	public List<List<double>> GetListOfDoubleList (JSONObject _jsonObject){

		List<JSONObject> tempList = _jsonObject.list;
		List<List<double>> retorno_lista = new List<List<double>> ();

		int listCount = tempList.Count;

		for (int i = 0; i < listCount; i++) {

			retorno_lista.Add (ConvertJSONObjectToDouble (tempList[i].list));

		}

		return retorno_lista;
	}

	/// <summary>
	/// Converts three levels of arrays: [[[1,2],[3]],[[4]]] gives two outer entries, the first
	/// holding [1,2] and [3], the second holding [4].
	/// </summary>
	public List<List<List<double>>> GetListOfListOfListOfDouble(string fieldName){

		tempJsonObject = jsonObject.GetField (fieldName);
		List<JSONObject> tempList = tempJsonObject.list;
		List<List<List<double>>> retorno_lista = new List<List<List<double>>> ();

		int listCount = tempList.Count;

		for (int i = 0; i < listCount; i++) {

			retorno_lista.Add (GetListOfDoubleList (tempList [i]));

		}

		return retorno_lista;
	}
		
	/// <summary>
	/// Builds rarity to group to card key to text. Each name in fieldNames is a root field whose
	/// children are groups, and each group's children are cards whose str becomes the text. A name
	/// repeated in fieldNames, or a card key repeated within one group, makes Add throw
	/// ArgumentException.
	/// </summary>
	public Dictionary<string, Dictionary<string, Dictionary<string, string>>> GetCardsDic(string[] fieldNames) {

		Dictionary<string, Dictionary<string, Dictionary<string, string>>> returnDic = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
		Dictionary<string, string> cardTexts = new Dictionary<string, string> ();

		for (int i = 0; i < fieldNames.Length; i++) {

			Dictionary<string, Dictionary<string, string>> groupsOfRarity = new Dictionary<string, Dictionary<string, string>> ();
			string currentRarity = fieldNames[i];
			JSONObject rarityJSONObject = jsonObject.GetField (currentRarity);

			for (int j = 0; j < rarityJSONObject.keys.Count; j++) {

				string currentGroup = rarityJSONObject.keys [j];
				// Passing rarityJSONObject as the external object makes the group lookup happen
				// inside this rarity rather than at the root.
				Dictionary<string, JSONObject> groupCards = GetDicionaryOfJSONObject(currentGroup, rarityJSONObject);

				// É UTILIZADO cardTexts PARA OS SET'S PEGAR STATUS (ITENS) || ATÉ APARECER O PROXIMO GROUP (POBRE, RARO, ETC..)

				foreach (KeyValuePair<string, JSONObject> card in groupCards) {

					cardTexts.Add (card.Key, card.Value.str);

				}

				// cardTexts is stored by reference, so it must be replaced with a new instance
				// before the next group or both groups would share one dictionary.
				groupsOfRarity.Add(currentGroup, cardTexts);
				cardTexts = new Dictionary<string, string>();

			}

			returnDic.Add (currentRarity, groupsOfRarity);

		}

		return returnDic;
	}

}
