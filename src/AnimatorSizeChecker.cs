/*
 * On Start it builds a parallel hierarchy of AssociatedObject copies, one per descendant, then
 * resizes this object for the device and enables every Animator below it. The copy tree is built
 * before the scaling, and each copy then follows its source through AssociatedObject.
 */
using UnityEngine;

/// <summary>
/// Объект представляющий собой иерархию объектов.
/// При создании строится дубликат иерархии объектов, а масштаб объекта
/// подгоняется под текущее устройство.
/// </summary>
public class AnimatorSizeChecker : MonoBehaviour
{
    //начальные размеры камеры, соответствующие текущему масштабированию объекта
    public float OriginalCameraSize = 10.24f;
    
    void Start()
	{
        CopyChildrensToNewObject(null, gameObject);
        
        // iPhone uses a fixed 0.65 factor in place of ApplyQuality; for example a scale of 1
        // becomes 0.65.
        if (QualitySetter.Is_iPhone())
        {
            transform.localScale = transform.localScale * 0.65f;
        }
        else
        {
            transform.localScale = QualitySetter.ApplyQuality(transform.localScale);
        }

        // Only descendants are visited, so an Animator on this object itself is left as it is.
        PlayAnimationInChildrensObjects(gameObject);
    }
    
    private void CopyChildrensToNewObject(GameObject rootObject, GameObject sourceObject)
    {
        // Only the top call passes null: it makes a root copy at the source's world position,
        // marked IsRootObject and given a DestroyerChild.
        if (rootObject == null)
        {
            rootObject = new GameObject(CorrectName(sourceObject.name) + "(copy)");
            rootObject.transform.position = sourceObject.transform.position;
            AssociatedObject associatedRootObject = rootObject.AddComponent(typeof(AssociatedObject)) as AssociatedObject;
            associatedRootObject.Association = sourceObject;
            associatedRootObject.IsRootObject = true;
            rootObject.AddComponent(typeof(DestroyerChild));
        }

        for (int i = 0; i < sourceObject.transform.childCount; i++)
        {
            GameObject child = sourceObject.transform.GetChild(i).gameObject;

            GameObject childCopy = new GameObject(CorrectName(child.name) + "(copy)");
            // The copy is still unparented here, so this value lands as a world position;
            // AssociatedObject overwrites it from its source once it runs.
            childCopy.transform.localPosition = child.transform.localPosition;
            AssociatedObject childAssociatedObject = childCopy.AddComponent(typeof(AssociatedObject)) as AssociatedObject;
            childAssociatedObject.Association = child;
            childCopy.transform.parent = rootObject.transform;
            childCopy.SetActive(child.activeSelf);
            childCopy.layer = child.layer;

            // Depth-first recursion gives every descendant its own copy under the matching parent
            // copy.
            CopyChildrensToNewObject(childCopy, child);
        }
    }

    private void PlayAnimationInChildrensObjects(GameObject parent)
    {
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            GameObject child = parent.transform.GetChild(i).gameObject;
            Animator childAnimator = child.GetComponent<Animator>();
            if (childAnimator != null)
                childAnimator.enabled = true;

            PlayAnimationInChildrensObjects(child);
        }
    }

    private string CorrectName(string name)
    {
        const string truncateString = "(Clone)";
        // Cuts the last seven characters whenever "(Clone)" appears; for example "Tree(Clone)"
        // becomes "Tree", and the caller appends "(copy)".
        if (name.Contains(truncateString))
            name = name.Substring(0, name.Length - truncateString.Length);
        return name;
    }


}
