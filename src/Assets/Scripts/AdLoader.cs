/*
 * Shows one promotional task, made of a JSON record plus an image, and keeps it cached under the
 * app's persistent data folder. Start restores the cached task only if both its JSON and its image
 * file are on disk, then starts updateTask. updateTask downloads the app-specific task file, or
 * the shared one if that fails, and compares its "sid" with the cached one. A new task must pass
 * the "apps" regex whitelist and the "exceptions" regex blacklist, each tested against
 * Application.identifier; a task that fails either check also removes the cached task. For a task
 * that passes, updateTaskImage downloads the image, and only on success does it swap the in-memory
 * task and write the JSON and image to disk.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using SimpleJSON;
using UnityEngine.Networking;
using Random = System.Random;
using UnityEngine.Events;
using System.Text.RegularExpressions;


namespace valvidor
{
	public class HomeAdLoader : MonoBehaviour{
		const string HomeAdURL = "https://tasks.example/task-pub-v5/";
		const string TaskFile = "task-googleplay.json";
		const string TaskSpecialPrefix = "task-googleplay-";
		String LocalTaskDirectory;
		String LocalTaskFilePath;

		/// <summary>
		/// These three fields describe the task currently exposed through the public getters;
		/// deleteTask clears all three together.
		/// </summary>
		JSONNode _taskJson = null;
		Texture2D _taskImage = null;
		String _taskUrl = null;

		/// <summary>
		/// Holds the downloaded candidate; it becomes _taskJson only after its image has downloaded
		/// successfully.
		/// </summary>
		JSONNode _newTaskJson = null;

		public JSONNode taskJson{get{return _taskJson;}}
		public Texture2D taskImage{get{return _taskImage;}}
		public String taskUrl{get{return _taskUrl;}}

		// Use this for initialization
		void Start () {
			LocalTaskDirectory = Application.persistentDataPath + "/task/";
			LocalTaskFilePath = LocalTaskDirectory + TaskFile;

			if (!System.IO.Directory.Exists(LocalTaskDirectory)){
				System.IO.Directory.CreateDirectory(LocalTaskDirectory);
			}

			// load local task
			String localText = BBGamelib.FileUtils.ReadTextFileFromExternal(LocalTaskFilePath);
			// A cached JSON without its image file is discarded, so any new task with a non-empty
			// sid will count as new.
			if (!string.IsNullOrEmpty(localText)){
				_taskJson = JSON.Parse(localText);
				String localImageName = System.IO.Path.GetFileName(_taskJson["img"].Value);
				String localImagePath = LocalTaskDirectory + localImageName;
				if (System.IO.File.Exists(localImagePath)){
					var fileData = System.IO.File.ReadAllBytes(localImagePath);
					_taskImage = new Texture2D(2,2);
					_taskImage.LoadImage(fileData);
					_taskUrl = _taskJson["url"];
				}else{
					_taskJson = null;
					_taskImage = null;
				}
			}

			StartCoroutine(updateTask());
		}

		IEnumerator updateTask(){
			// The per-app file name is the prefix plus the bundle identifier plus ".json"; a
			// network error or any status other than 200 falls back to the shared file.
			var www = UnityWebRequest.Get(HomeAdURL + TaskSpecialPrefix + Application.identifier + ".json");
			yield return www.SendWebRequest();
			if (www.isNetworkError || www.responseCode != 200){
				Debug.LogFormat("Load Special Task Faile: {0}, response: {1}, url:{2}", www.error, www.responseCode, www.url);
				www.Dispose();
				www = UnityWebRequest.Get(HomeAdURL + TaskFile);
				yield return www.SendWebRequest();
				if (www.isNetworkError || www.responseCode != 200){
					Debug.LogFormat("Load Task Faile: {0}, response: {1}, url:{2}", www.error, www.responseCode, www.url);
					www.Dispose();
					// Both requests failed, so the cached task is left as it is.
					yield break;
				}
			}

			var taskTxt = www.downloadHandler.text;
			www.Dispose();
			Debug.Log("Load Text:" + taskTxt);

			_newTaskJson = JSON.Parse(taskTxt);

			bool hit = false;

			String curTaskId = _taskJson == null ? null : _taskJson["sid"].Value;
			String newTaskId = _newTaskJson["sid"].Value;
			// Nothing happens unless the new sid is non-empty and differs from the cached sid; a
			// matching sid keeps the cached task and skips the image download.
			hit = curTaskId != newTaskId && !string.IsNullOrEmpty(newTaskId);

			Debug.Log("App Id:" + Application.identifier);
			Debug.Log("New TaskId:" + newTaskId);
			
			if (hit){
				//检查有没有声明appid白名单
				var apps = _newTaskJson["apps"];
				// When an apps list is present, at least one pattern must match the identifier,
				// ignoring case; if none matches, the cached task is removed as well.
				if (apps != null){
					hit = false;
					for (int i = 0; i < apps.Count; i++){
						var appPattern = apps[i].Value;
						if (Regex.IsMatch(Application.identifier, appPattern, RegexOptions.IgnoreCase)){
							Debug.Log("Hit App:" + appPattern);
							hit = true;
							break;
						}
					}
					//没命中，不要了
					if (!hit){
						deleteTask();
					}
				}
				
			}

			if (hit){
				//检查有没有声明appid例外
				var exceptions = _newTaskJson["exceptions"];
				// Exceptions are checked only after the whitelist passes; one matching pattern
				// rejects the task and removes the cached one.
				if (exceptions != null){
					for (int i = 0; i < exceptions.Count; i++){
						var appPattern = exceptions[i].Value;
						if (Regex.IsMatch(Application.identifier, appPattern, RegexOptions.IgnoreCase)){
							Debug.Log("Hit Exception:" + appPattern);
							hit = false;
							break;
						}
					}
				}
				if (!hit){
					deleteTask();
				}
			}
			
			if (hit){//更新图片
				StartCoroutine(updateTaskImage(_newTaskJson["img"].Value));
			}
		}

		/// <summary>
		/// The image file name is read from _taskJson, so the image is deleted before _taskJson is
		/// set to null. _taskImage is only non-null while _taskJson is set.
		/// </summary>
		void deleteTask(){
			if (_taskImage != null){
				_taskImage = null;
				BBGamelib.FileUtils.DeleteFile(LocalTaskDirectory + System.IO.Path.GetFileName(_taskJson["img"].Value));
			}
			if (_taskJson != null){
				_taskJson = null;
				BBGamelib.FileUtils.DeleteFile(LocalTaskFilePath);
			}
			_taskUrl = null;
		}

		IEnumerator updateTaskImage(String imgFile){
			
			var imagePath = HomeAdURL + imgFile;
			Debug.Log("Loading Image:" + imagePath);
			var www = UnityWebRequest.Get(imagePath);
			yield return www.SendWebRequest();
			if (www.isNetworkError){
				Debug.Log(www.error);
			}else if (www.responseCode != 200){
				Debug.Log("Load Image Faile:" + www.responseCode);
			}else{
				var writeData = www.downloadHandler.data;
				
				// The swap happens only here, so a failed image request keeps the previous task.
				_taskJson = _newTaskJson;				
				_taskImage = new Texture2D(2,2);
				_taskImage.LoadImage(writeData);
				_taskUrl = _taskJson["url"];

				// The JSON and the image are written under the same directory and names that Start
				// reads back on the next launch.
				BBGamelib.FileUtils.WriteToFile(LocalTaskDirectory + TaskFile, _taskJson.ToString());
				String writeImgFile = LocalTaskDirectory + System.IO.Path.GetFileName(_taskJson["img"].Value);
				System.IO.File.WriteAllBytes(writeImgFile, writeData);
			}
			www.Dispose();
		}
	}
}
