/*
 * Keeps one persistent object that stores scores, the opened level, a flag and a bubble layout
 * string in cookie.dat under Application.persistentDataPath, as a JSON string written by
 * BinaryFormatter. Reading the file fills the "out" fields (bestScore, currentScore, openedLevel,
 * flag, bubbleType), while writing takes only the "in" fields, so callers set those before
 * SaveScore. On the first Awake with no file, a file is written from the current in fields.
 * SaveOpendedLevel copies the stored values into the in fields before writing, so only the level
 * changes.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class GameData : MonoBehaviour
{

	/// <summary>
	/// Set by the first Awake; any later copy destroys its own GameObject.
	/// </summary>
	public static GameData instance = null;

	#region out data

	[Header("outData")]
	public int bestScore;
	public int currentScore;
	public int openedLevel;

	#endregion

	#region in data

	[Header("inData")]
	public int bestScoreIn;
	public int currentScoreIn;
	public int openedLevelIn;
	/// <summary>
	/// Stays "N" until read from the file; SurvivalLevelManager restores a saved layout only when
	/// this is "Y".
	/// </summary>
	public string flag = "N";
	public string bubbleType = string.Empty;
	public string flagIn = "N";
	public string bubbleTypeIn = string.Empty;

	#endregion

	/// <summary>
	/// Limits what the deserializer may build: only System.String is accepted, and any other type
	/// name in the file throws SerializationException, which neither loader catches.
	/// </summary>
	private sealed class StringOnlyBinder : SerializationBinder
	{
		public override System.Type BindToType(string assemblyName, string typeName)
		{
			if (typeName == typeof(string).FullName)
				return typeof(string);

			throw new SerializationException("Unexpected type in save data: " + typeName);
		}
	}
		

    private void Awake()
    {      
        if (instance == null)
        {
            instance = this;

        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);

		// LoadGameData returns null only when the file is missing, so this writes a first save, in
		// which PrepareGameData turns an openedLevelIn of 0 into 1.
		if (LoadGameData () == null) {

			SaveGameData (PrepareGameData ());

		}
    }

	/// <summary>
	/// Same read as LoadGameData but returns bestScore, or 0 when there is no file; a missing JSON
	/// key or a non-numeric score throws instead of returning.
	/// </summary>
	public int LoadScore()
	{
		if (File.Exists (Application.persistentDataPath + "/cookie.dat")) 
		{
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new StringOnlyBinder ();
			using FileStream file = File.Open (Application.persistentDataPath + "/cookie.dat",FileMode.OpenOrCreate);
			string data = (string)bf.Deserialize (file);
			file.Close ();

			var dict = Json.Deserialize (data) as Dictionary<string, object>;


			bestScore = int.Parse (dict ["best_score"].ToString ());
			currentScore = int.Parse (dict ["current_score"].ToString ());
			flag = dict ["flag"].ToString ();
			openedLevel = int.Parse (dict ["opened_level"].ToString ());
			bubbleType = dict ["bubble_type"].ToString ();

			return bestScore;
		}

		return 0;
	}

	string LoadGameData(){

		if (File.Exists (Application.persistentDataPath + "/cookie.dat")) 
		{
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new StringOnlyBinder ();
			using FileStream file = File.Open (Application.persistentDataPath + "/cookie.dat",FileMode.OpenOrCreate);
			string data = (string)bf.Deserialize (file);
			file.Close ();

			var dict = Json.Deserialize (data) as Dictionary<string, object>;


			bestScore = int.Parse (dict ["best_score"].ToString ());
			currentScore = int.Parse (dict ["current_score"].ToString ());
			flag = dict ["flag"].ToString ();
			openedLevel = int.Parse (dict ["opened_level"].ToString ());
			bubbleType = dict ["bubble_type"].ToString ();

			return data;
		}

		return null;
	}

	public void SaveScore()
	{
		SaveGameData (PrepareGameData ());
	}


	void SaveGameData(string jsonString){

		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = File.Create (Application.persistentDataPath + "/cookie.dat");
		bf.Serialize (file,jsonString);
		file.Close ();
	}


	/// <summary>
	/// With all in fields at their defaults this gives best_score 0, current_score 0, flag "N",
	/// opened_level 1 and bubble_type "".
	/// </summary>
	string PrepareGameData(){

		if (openedLevelIn == 0) {
			openedLevelIn = 1;
		}

		var dict = new Dictionary<string,object> ();
		dict.Add ("best_score",bestScoreIn);
		dict.Add ("current_score", currentScoreIn);
		dict.Add ("flag", flagIn);
		dict.Add ("opened_level", openedLevelIn);
		dict.Add ("bubble_type", bubbleTypeIn);
		return MiniJSON.Json.Serialize (dict);
	}


	public int GetOpendedLevel(){
		return openedLevel;
	}

	public void SaveOpendedLevel(int level){
		// Only the "in" fields are written, so they take what the file holds besides the level.
		LoadScore ();
		bestScoreIn = bestScore;
		currentScoreIn = currentScore;
		flagIn = flag;
		bubbleTypeIn = bubbleType;
		// Both level fields are set so GetOpendedLevel returns the new level without reading the
		// file again.
		openedLevel = level;
		openedLevelIn = level;

		SaveGameData (PrepareGameData ());
	}
}
