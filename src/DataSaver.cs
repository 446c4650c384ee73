using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The save string is the JSON of the object (JsonUtility rules) in base64; a string that does not
/// decode makes DeserializeData throw. Local saves are files under persistentDataPath.
/// </summary>
public static class DataSaver
{
	public const string START_LOCATION_NAME = "startBuildings.json";

	public static string SerializeData(object data, bool prettyPrint = false)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonUtility.ToJson(data, prettyPrint)));
	}

	public static T DeserializeData<T>(string encodedData)
	{
		T data = JsonUtility.FromJson<T>(Encoding.UTF8.GetString(Convert.FromBase64String(encodedData)));
		if (data == null)
		{
			throw new FormatException("Empty save");
		}
		return data;
	}

	public static void Save(object data, string fileName, bool prettyPrint)
	{
		File.WriteAllText(GetPath(fileName), SerializeData(data, prettyPrint));
	}

	/// <summary>
	/// An absent file gives an empty string, which starts a new game.
	/// </summary>
	public static string LoadLocalSaveString(string fileName)
	{
		string path = GetPath(fileName);
		return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
	}

	public static void saveStartLocation(string json)
	{
		File.WriteAllText(GetPath(START_LOCATION_NAME), json);
	}

	static string GetPath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}
}
