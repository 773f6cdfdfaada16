using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MenuUI : MonoBehaviour, IDragHandler, IEndDragHandler
{
    int current = 1;
    public GameObject[] basicObjects;
    bool draging;
    int dir;
    /// <summary>
    /// Scroll speed in units per second; GoTo raises it for jumps over several pages and OnEndDrag
    /// resets it.
    /// </summary>
    float speed = start;

    /// <summary>
    /// Pages sit 1080 units apart, page n resting at X = start - n*1080, so page 1 is at 2160 and
    /// page 6 at -3240.
    /// </summary>
    const int start = 3240, bound = 3780;

    float X
    {
        get { return transform.localPosition.x; }
        set { transform.localPosition = new Vector3(value, 0, 0); }
    }

    void Update()
    {
        if (draging || dir == 0) return;

        X -= dir * speed * Time.deltaTime;
        // The product turns negative only once X has passed the target page in the travel
        // direction, which triggers the snap.
        if ((X - (start - current * 1080)) * dir < 0)
        {
            X = start - current * 1080;
            dir = 0;

            if(current > 1)
            {
                PlayerPrefs.SetInt("last_chapter", current);
                PlayerPrefs.Save();
            }
            // Shown on every page after the first and hidden on page 1.
            foreach (var item in basicObjects)
                item.SetActive(current > 1);
        }
    }

    public void OnDrag(PointerEventData e)
    {
        draging = true;
        // Points opposite the finger's motion, so the release keeps scrolling the same way.
        dir = e.delta.x < 0 ? 1 : -1;

        X = Mathf.Clamp(transform.localPosition.x + e.delta.x, -bound, bound);
    }

    public void OnEndDrag(PointerEventData e)
    {
        draging = false;
        if (X > start) dir = 1;
        else if (X < -start) dir = -1;

        // For example, X = 1500 gives 1740/1080 = 1.61, which selects page 2 when moving right and
        // page 1 when moving left.
        if (dir == 1) current = Mathf.CeilToInt((start - X) / 1080);
        else if (dir == -1) current = Mathf.FloorToInt((start - X) / 1080);

        speed = start;
    }

    public void Left()
    {
        if (draging) return;
        dir = -1;
        current--;
    }

    public void Right()
    {
        if (draging) return;
        if (current == 6) return;

        dir = 1;
        current++;
    }

    public void GoTo(int index)
    {
        if (index == current) return;

        dir = index > current ? 1 : -1;
        // Going from page 2 to page 5 gives 3240 + 2*1080 = 5400 units per second.
        speed = start + (((index - current) * dir) - 1) * 1080;
        current = index;
    }

    public void Start_Click()
    {
        GoTo(PlayerPrefs.GetInt("last_chapter", 2));
    }
}
