/*
 * Cycles the sibling Image through the sprites list in a coroutine started on every enable, so one
 * pass over all sprites takes timePerLoop seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ImageAnimation : MonoBehaviour
{
    public Image image
    {
        get { return GetComponent<Image>(); }
    }

    public List<Sprite> sprites=new List<Sprite>();

    public float timePerLoop=1;

    private int _index;

	private void OnEnable()
	{
        StartCoroutine(RunAnimation());
	}

	private IEnumerator RunAnimation()
	{
        while(true)
		{
            // With no sprites it waits one frame and checks again, so sprites added later start
            // playing without re-enabling.
            if(sprites.Count==0)
			{
                yield return null;
                continue;
			}

            image.sprite = sprites[_index];

            // Each sprite gets an equal share of the loop time: 4 sprites with timePerLoop 1
            // switch every 0.25 seconds.
            yield return new WaitForSeconds(timePerLoop/ sprites.Count);

            _index++;
            if(_index>=sprites.Count)
			{
                _index = 0;
			}
		}

	}
}
