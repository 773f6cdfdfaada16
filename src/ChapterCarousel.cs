/*
 * Scrolls a horizontal strip of seven chapter pages spaced 1080 units apart and moves an indicator
 * along with it. Drags, the arrow buttons and GoTo set a target chapter and a direction. Update
 * then glides toward that target and snaps onto it. It stores the chapter in PlayerPrefs when it
 * is above 1 and asks chapterView to show it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ChapterCarousel : MonoBehaviour, IDragHandler, IEndDragHandler
{
    public ChapterView chapterView;
    public RectTransform indicator;

    bool draging;
    int dir;
    float speed = start;

    const int start = 3240;
    const int bound = start + 540;

    float X
    {
        get
        {
            return transform.localPosition.x;
        }
        set
        {
            transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z);
            // Maps X from -3240..3240 onto -420..420, so X=0 puts the indicator at 0.
            indicator.localPosition = new Vector3(Mathf.Lerp(-420, 420, Mathf.InverseLerp(-start, start, value)), transform.localPosition.y, transform.localPosition.z);
        }
    }

    void Update()
    {
        if (!draging && dir != 0)
        {
            X -= dir * speed * Time.deltaTime;

            // Becomes true once a step passes the target (3 - current)*1080, where chapter 0 sits
            // at 3240 and chapter 6 at -3240.
            if ((X - (3 - current) * 1080) * dir < 0)
            {
                X = (3 - current) * 1080;
                dir = 0;
                if (current > 1)
                {
                    PlayerPrefs.SetInt("last_chapter", current);
                    PlayerPrefs.Save();
                }
                
                chapterView.ShowChapter(current);
            }
        }
    }

    int current = 1;
    public void OnDrag(PointerEventData e)
    {
        draging = true;
        dir = e.delta.x < 0 ? 1 : -1;

        X = Mathf.Clamp(transform.localPosition.x + e.delta.x, -bound, bound);
    }

    public void OnEndDrag(PointerEventData e)
    {
        draging = false;

        if (X > start)
        {
            dir = 1;
        }
        else if (X < -start)
        {
            dir = -1;
        }

        if (dir == 1)
        {
            // Rounds toward the drag direction: X=2000 gives 1240/1080≈1.15, which is 2 when
            // moving left and 1 when moving right.
            current = Mathf.CeilToInt((start - X) / 1080);
        }
        else if (dir == -1)
        {
            current = Mathf.FloorToInt((start - X) / 1080);
        }

        speed = start;
    }

    public void Left()
    {
        if (draging || current == 0) return;

        dir = -1;
        current--;
    }

    public void Right()
    {
        if (draging || current == 6) return;

        dir = 1;
        current++;
    }

    public void GoTo(int index)
    {
        if (index == current) return;
        dir = index > current ? 1 : -1;
        // Longer jumps move faster: a 1-step move runs at 3240 units/s and a 3-step move at 5400
        // units/s.
        speed = start + ((index - current) * dir - 1) * 1080;
        current = index;
    }

    public void Start_Click()
    {
        GoTo(PlayerPrefs.GetInt("last_chapter", 2));
    }
}
