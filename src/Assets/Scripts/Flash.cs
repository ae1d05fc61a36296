using UnityEngine;
using BBGamelib;


public class Flash
{
	public const string FileHero = "ResFlashs/hero-swf";
	public const string FileEyes = "ResFlashs/eyes-swf";

	public Flash()
	{
	}

	public static void PreLoadFlash(string file)
	{
		BBFlashFactory.LoadFlash(file, true);
	}

	public static BBFlashMovie GetMovie(string fileName, string className)
	{
		BBFlashMovie myMovie = BBFlashFactory.LoadFlash(fileName, true).ctMovie(className);
		return myMovie;
	}

	public static BBFlashGraphic GetGraphic(string fileName, string className)
	{
		BBFlashGraphic myMovie = BBFlashFactory.LoadFlash(fileName, true).ctGraphic(className);
		return myMovie;
	}

	public static void RemoveFlashCache(string fileName)
	{
		BBFlashFactory.RemoveCacheData(fileName);
	}
}
