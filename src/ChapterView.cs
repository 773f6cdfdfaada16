using UnityEngine;

public class ChapterView : MonoBehaviour
{
    public GameObject[] basicObjects;

    /// <summary>
    /// Page 1 is not a chapter, so the extra controls show on the pages above it only.
    /// </summary>
    public void ShowChapter(int current)
    {
        foreach (var item in basicObjects)
            item.SetActive(current > 1);
    }
}
