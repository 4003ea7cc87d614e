/*
 * Keeps one static PlayerData shared by every scene and stores its high score as a single 32-bit
 * integer in a file under the persistent data path. save overwrites that file from playerData.
 * load replaces playerData with the stored value, so playerData is set once load returns.
 */
using UnityEngine;
using System.IO;

public class DataScript : MonoBehaviour {

	public static PlayerData playerData;
	private static string fileName = "playerData.dat";

	public static void initPlayerData()
	{
		playerData = new PlayerData ();
	}

	public static void save()
	{
		using (FileStream saveFile = File.Create (Application.persistentDataPath + "/" + fileName))
		{
			BinaryWriter binaryWriter = new BinaryWriter (saveFile);
			binaryWriter.Write (playerData.Highscore);
			binaryWriter.Flush ();
		}
	}

	public static void load()
	{
		try 
		{
			using (FileStream loadFile = File.Open (Application.persistentDataPath + "/" + fileName, FileMode.Open))
			{
				BinaryReader binaryReader = new BinaryReader (loadFile);
				PlayerData loadedData = new PlayerData ();
				loadedData.Highscore = binaryReader.ReadInt32 ();
				playerData = loadedData;
			}
		} 
		catch (System.Exception) 
		{
			// Any failure, such as a missing file or one too short to hold an integer, resets the
			// record to a high score of 0 and writes it out, so the next load succeeds.
			initPlayerData ();	
			save ();
		}
	}
}

[System.Serializable]
public class PlayerData
{
	int highscore;

	public int Highscore
	{
		get{ return highscore; }
		set{ highscore = value; }
	}
}
