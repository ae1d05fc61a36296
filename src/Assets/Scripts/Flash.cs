/*
 * Static helpers that load a Flash file through BBFlashFactory, passing true each time, and build
 * a movie or graphic of a named class from it; RemoveFlashCache drops a file's cached data.
 */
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
		return BBFlashFactory.LoadFlash(fileName, true).ctMovie(className);
	}

	public static BBFlashGraphic GetGraphic(string fileName, string className)
	{
		return BBFlashFactory.LoadFlash(fileName, true).ctGraphic(className);
	}

	public static void RemoveFlashCache(string fileName)
	{
		BBFlashFactory.RemoveCacheData(fileName);
	}
}
