/*
 * Cycles the attached Image through m_sprites, showing each for m_frameTime seconds and looping
 * forever.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Image))]
public class ImageAnimator : MonoBehaviour
{
	[SerializeField] float m_frameTime;
	[SerializeField] Sprite[] m_sprites;
	private Image m_image;
	
	void Awake()
	{
		m_image = GetComponent<Image>();
	}

	void Start () 
	{
		StartCoroutine(AnimateImage());
	}


	IEnumerator AnimateImage()
	{
	    int index = 0;
	    while (true) 
		{
	        m_image.sprite = m_sprites[index];
	        yield return new WaitForSeconds(m_frameTime);
	        index ++;
	        // The index wraps around, so three sprites show as 0, 1, 2, 0, and so on.
	        index %= m_sprites.Length;
		}
	}
}
