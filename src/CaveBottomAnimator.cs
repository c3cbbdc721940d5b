/*
 * Plays a plant collection effect: particles and sound start, then the plant rises 0.1 units in
 * 0.1 seconds and a further 0.4 over four seconds.
 */
using UnityEngine;

public class CaveBottomAnimator : MonoBehaviour {
	public GameObject Plant;
	public ParticleSystem DestructEffect;

	public void PlayCollectPlantAnimation()
	{
		DestructEffect.Play(true);
		MusicManager.playSound("plant_break");
		Vector3 pos = Plant.transform.localPosition;
		LeanTween.moveLocalY(Plant, pos.y+0.1f, 0.1f).setEase(LeanTweenType.easeInOutSine).setOnComplete(()=>
		{
			LeanTween.moveLocalY(Plant, pos.y+0.5f, 4f).setEase(LeanTweenType.easeInOutSine);
		});
	}
}
