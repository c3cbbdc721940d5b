/*
 * Loads the scene named by GameFlow.SceneToTransit asynchronously and mirrors its progress on a
 * slider and a percent label every frame until the load is done.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingScene : MonoBehaviour
{
	public Slider Progress;

	public Text ProgressText;

	private AsyncOperation async;

	private void Start()
	{
		StartCoroutine(LoadAsynk());
	}

	public IEnumerator LoadAsynk()
	{
		string sceneToLoad = UIConsts.SCENE_NAMES[(int)GameFlow.SceneToTransit];
		Progress.value = 0f;
		ProgressText.text = "0%";
		async = SceneManager.LoadSceneAsync(sceneToLoad);
		while (!async.isDone)
		{
			// The value is truncated, not rounded, so a progress of 0.456 shows as 45%.
			int num = (int)(async.progress * 100f);
			ProgressText.text = num + "%";
			Progress.value = async.progress;
			yield return null;
		}
	}

	private void TransitEnable()
	{
		async.allowSceneActivation = true;
	}
}
