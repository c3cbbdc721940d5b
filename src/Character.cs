/*
 * Drives one on-screen speaker made of several portrait images, of which at most one is faded in,
 * plus a single speech bubble created on first use under the BubblePlace child. InitCharacter must
 * run first, because it finds that child and shows the starting portrait. ShowText then creates
 * the bubble if needed and runs its text coroutine. Flip mirrors the character and remembers that
 * state, so a bubble created later is mirrored as well.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Character : MonoBehaviour {

	public GameObject m_SmallBubblePrefab;
	public GameObject m_BigBubblePrefab;
	public GameObject m_TripleDotsPrefab;

	public const float CHANGE_SPEED = 0.30f;

	public List<UnityEngine.UI.Image> m_Portraits = new List<Image>();
	/// <summary>
	/// Index into m_Portraits; it is -1 after a failed name lookup, which ChangePortrait and
	/// ShowCharacter skip.
	/// </summary>
	protected int m_currentPortraitId;
	public List<GameObject> m_AwailableBubbles = new List<GameObject>();
	public List<string> m_PortraitsNames = new List<string>();

	public Transform m_bubblePlace;

	public Vector2 m_dXdY = new Vector2(0,0f);
	public string m_name = "";


	protected DialogBubble m_Bubble = null;

	protected bool m_fliped = false;

	public void InitCharacter(string portrait)
	{
		m_bubblePlace = transform.Find("BubblePlace");
		SetPortraitForce(portrait, true);
	}

	public int GetIdByName(string name)
	{
		for(int i = 0; i < m_PortraitsNames.Count; ++i)
		{
			if(m_PortraitsNames[i]==name)
			{
				return i;
			}
		}
		// -1 means the name is unknown; names pair with portraits by list position.
		return -1;
	}

	public void SetPortraitForce(int id, bool hide)
	{
		m_currentPortraitId = id;
		// A zero duration makes each fade instant, so every portrait is cleared before the chosen
		// one is shown.
		for(int i = 0; i < m_Portraits.Count; i++)
		{
			m_Portraits[i].CrossFadeAlpha(0f,0f,false);
		}

		if(hide == false)
		{
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(1f,0f, false);
		}

	}

	public void SetPortraitForce(string name, bool hide)
	{
		int id = GetIdByName(name);
		SetPortraitForce(id, hide);
	}

	public void Flip()
	{
		transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, 1f);
		if(m_Bubble != null)
			m_Bubble.Flip();

		m_fliped = !m_fliped;
	}
	
	public void ChangePortrait(int id)	{
		// The old portrait fades out while the new one fades in, both over CHANGE_SPEED seconds.
		if(m_currentPortraitId>=0)
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(0f,CHANGE_SPEED,false);

		m_currentPortraitId = id;
		if(m_currentPortraitId>=0)
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(1f,CHANGE_SPEED,false);
	}

	public void ChangePortrait(string name)	{
		int id = GetIdByName(name);
		ChangePortrait(id);
	}

	public void HideCharacterForce()
	{
		for(int i = 0; i < m_Portraits.Count; i++)
		{
			m_Portraits[i].CrossFadeAlpha(0f,0f,false);
		}

		if(m_Bubble != null)
			m_Bubble.HideBubbleForce();
	}

	public void HideCharacter()
	{
		for(int i = 0; i < m_Portraits.Count; i++)
		{
			m_Portraits[i].CrossFadeAlpha(0f,CHANGE_SPEED,false);
		}

		if(m_Bubble != null)
			m_Bubble.HideBubble();

		// The 0.4 s delay outlasts the 0.3 s portrait and bubble fades, so they finish before the
		// object goes.
		Destroy(gameObject, 0.4f);
	}

	public void FallDownCharacter()
	{
		for(int i = 0; i < m_Portraits.Count; i++)
		{
			LeanTween.moveY(m_Portraits[i].gameObject, -5f, 0.7f);
		}

		if(m_Bubble != null)
			m_Bubble.HideBubble();

	}

	public bool HideBubble()
	{
		if(m_Bubble != null && m_Bubble.IsShowing()==true)
		{
			m_Bubble.HideBubble();
			return true;
		}
		return false;
	}


	public void ShowCharacter()
	{
		if(m_currentPortraitId>=0)
			m_Portraits[m_currentPortraitId].CrossFadeAlpha(1f,CHANGE_SPEED,false);
	}

	protected  void CreateBubble(string bubbleSize)
	{
		// Each character has one bubble and reuses it, so bubbleSize only names the first one, and
		// the big prefab is always used.
		if(m_Bubble != null)
			return;

		GameObject bubblePrefab = null;
		bubblePrefab = m_BigBubblePrefab;

		GameObject bubble = Instantiate(bubblePrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);

		bubble.name = bubbleSize;

		m_Bubble = bubble.GetComponent<DialogBubble>();
		m_Bubble.InitBubble();
		// A bubble created after the character was flipped must be mirrored to match it.
		if(m_fliped)
			m_Bubble.Flip();

		// Passing false keeps the prefab's local values; scale and position are then reset so the
		// bubble sits exactly at BubblePlace.
		m_Bubble.transform.SetParent(m_bubblePlace, false);
		m_Bubble.transform.localScale = new Vector3(1,1,1);
		m_Bubble.transform.localPosition = new Vector3(0,0,0);

		// Moving BubblePlace to the end of its siblings draws the bubble over the portraits.
		m_bubblePlace.SetAsLastSibling();
	}

	public bool IsBubbleShowing()
	{
		if(m_Bubble == null)
			return false;

		return m_Bubble.IsShowing();		
	}

	public void ShowText(string realText, string bubbleSize)
	{
		CreateBubble(bubbleSize);
		// The coroutine runs on this character rather than on the bubble object.
		StartCoroutine(m_Bubble.ShowText(realText));
	}



}
