using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Класс, дублирующий иерархию объектов
/// </summary>
public class BackgroundLayer : MonoBehaviour
{
    private Transform _transform;

    // ширина области видимости камеры по оси X в мировых координатах
    public float CanvasWidth = 46.58f;

    /// <summary>
    /// Количество необходимых копий иерархии
    /// </summary>
    public int DuplicateCount = 3;

    // хэш таблица, в которой ключом выступает имя дочернего объекта оригинальной иерархии, 
    // а значением - массив объектов-дубликатов иерархии
    private readonly Dictionary<string, List<Transform>> _childrenTable = new Dictionary<string, List<Transform>>();

    void Start()
	{
        CanvasWidth = QualitySetter.ApplyQuality(CanvasWidth);

        _transform = transform;
        DuplicateChildren();
        ParentChildren();
    }

    /// <summary>
    /// Функция дублирования исходной фоновой иерархии.
    /// </summary>
    private void DuplicateChildren()
    {
        // The loop bound is read each iteration, but Instantiate without a parent puts the copies
        // at the scene root, so the count does not grow.
        for (int i = 0; i < _transform.childCount; i++)
        {
            Transform child = _transform.GetChild(i);

            ApplyQualityToTransform scaler = child.GetComponent<ApplyQualityToTransform>();
            if (scaler != null)
            {
                if (scaler.ApplyPosition)
                {
                    child.position = new Vector3(QualitySetter.ApplyQuality(child.position.x), child.position.y, child.position.z);
                }
            }
                

            List<Transform> children = new List<Transform>();
            ScrollTarget scrollTarget = child.GetComponent<ScrollTarget>();

            // не дуплицируем сами по себе файры и облака -> их дубликаты создаются при создании иерархии с родительским объектом
            if (scrollTarget != null && scrollTarget.Duplicate)
            {
                // Creates DuplicateCount minus 1 copies, each one CanvasWidth further right; the
                // original stays at index 0 offset.
                for (int j = 1; j < DuplicateCount; j++)
                {
                    // The copy keeps the original's name, which the table depends on.
                    Transform newChild = Instantiate(child) as Transform;
                    if (newChild != null)
                    {
                        newChild.position = child.position + new Vector3(j * CanvasWidth, 0, 0);
                        children.Add(newChild);
                    }
                    else
                    {
                        Debug.LogError("Couldn't create object's transform duplicate");
                    }
                }
            }

            children.Add(child);

            // Add throws on a duplicate key, so sibling children must have unique names.
            _childrenTable.Add(child.name, children);

            // Необходимо сместить происходит только после дуплицирования всех объектов данной категории.
            if (scrollTarget != null && scrollTarget.Duplicate)
            {
                // Centres the tiles around the original. With a count of 3 and the default width,
                // the offsets become -46.58, 0 and 46.58, before quality scaling.
                int half = DuplicateCount / 2;

                children.ForEach(t => 
                    t.localPosition = t.localPosition - new Vector3(half * CanvasWidth, 0, 0));
            }
        }
    }


    /// <summary>
    /// Функция создает для всех созданных объектов родителя, являющегося дубликатом основного
    /// объекта иерархии. Таким образом выстраивается полный дубликат иерархии с корневым объектом.
    /// </summary>
    private void ParentChildren()
    {
        foreach (string key in _childrenTable.Keys)
        {
            GameObject rootChild = new GameObject(key + "(root)");
            rootChild.transform.parent = _transform;
            rootChild.transform.localPosition = Vector3.zero;
            // Index 0 is the first copy when duplicating, or the original otherwise; all members
            // share its layer.
            rootChild.layer = _childrenTable[key][0].gameObject.layer;

            _childrenTable[key].ForEach(c => 
                {
                    // Reparenting keeps the world positions, so copies and original keep their
                    // offsets from the layer under its root.
                    c.parent = rootChild.transform;
                    c.gameObject.layer = rootChild.layer;

                    // связка CameraController и CameraChild
                    if (rootChild.GetComponent<CameraChild>() == null)
                    {
                        CameraChild cameraChild = c.gameObject.GetComponent<CameraChild>();
                        if (cameraChild != null)
                        {
                            CameraChild rootCameraChild = rootChild.AddComponent<CameraChild>();
                            rootCameraChild.IndexOfCurrentStop = cameraChild.IndexOfCurrentStop;
                            rootCameraChild.CameraIndex = cameraChild.CameraIndex;
                            rootCameraChild.IsMenuObject = cameraChild.IsMenuObject;
                            if (rootCameraChild.IsMenuObject)
                                rootCameraChild.ShouldCallInit = true;
                            rootCameraChild.IsHidden = cameraChild.IsHidden;
                        }
                    }

                    Vector3 tempPosition = c.transform.localPosition;
                    // Quality scaling touches y here; x was already scaled through CanvasWidth and
                    // ApplyQualityToTransform.
                    tempPosition.y = QualitySetter.ApplyQuality(c.transform.localPosition.y);
                    c.transform.localPosition = tempPosition;
                });

            // A child without a ScrollTarget was not duplicated; its layer scrolls with the
            // defaults and does not wrap.
            ScrollTarget scrollTarget = _childrenTable[key][0].GetComponent<ScrollTarget>();

            BackgroundSprite backgroundScroller = rootChild.AddComponent<BackgroundSprite>();
            backgroundScroller.CanvasWidth = CanvasWidth;
            backgroundScroller.Duplicate = false;
            if (scrollTarget != null)
            {
                backgroundScroller.ParalaxFactor = scrollTarget.ParalaxFactor;
                backgroundScroller.Duplicate = scrollTarget.Duplicate;
                backgroundScroller.StickToRoot = scrollTarget.StickToRoot;
            }
        }
    }
}
