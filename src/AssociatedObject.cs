using UnityEngine;

/// <summary>
/// Объект, который хранит ссылку на другой объект сцены. При создании,
/// создается его дубликат.
/// Визуальное представление объекта будет определяться по текущему визуальному состоянию объекта-ссылки
/// - трансформ, позиция, локальная позиция, имя, цвет и т.д.
/// Исключение - параметры скрипта "Animator". Визуальные параметры данного скрипта запекаются при создании
/// объекта и впоследствии при их изменении в объекте-ссылке этот объект не меняется.
/// Основная задача данного объекта заключается в отображении состояния скрипта "Animator" объекта-ссылки 
/// в полном дубликате иерархии.   
/// </summary>
public class AssociatedObject : MonoBehaviour
{
    // ссылка на объект
    public GameObject Association;

    // флаг, необходимый для определения корневого объекта иерархии
    public bool IsRootObject;

    private new Transform transform;

    private Transform _associatedTransform;

    private SpriteRenderer _spriteRenderer;

    private SpriteRenderer _associatedSpriteRenderer;

    private bool IsAssociationExist;

	void Start ()
	{
        
	}

    private void Init()
    {
        // Caches the transform in a field that hides Component.transform.
        transform = gameObject.transform;

        //создание связи между дубликатом и его эталоном 
        if (Association != null)
        {
            IsAssociationExist = true;

            _associatedTransform = Association.transform;
            gameObject.layer = Association.layer;

            _associatedSpriteRenderer = Association.GetComponent<SpriteRenderer>();
            if (_associatedSpriteRenderer != null)
            {
                _spriteRenderer = gameObject.AddComponent(typeof(SpriteRenderer)) as SpriteRenderer;
                _spriteRenderer.sprite = _associatedSpriteRenderer.sprite;
                _spriteRenderer.color = _associatedSpriteRenderer.color;

                _spriteRenderer.sortingLayerName = _associatedSpriteRenderer.sortingLayerName;
                _spriteRenderer.sortingLayerID = _associatedSpriteRenderer.sortingLayerID;

                // Moves the sprite to the copy and clears it on the source, so only the copy draws
                // it and the two never overlap.
                if (_spriteRenderer.sprite != null)
                {
                    _associatedSpriteRenderer.sprite = null;
                }
            }

            UpdateState();
        }
    }
    void Update()
	{
        // Init is retried each frame until Association is assigned, which allows the reference to
        // be set after AddComponent.
        if (!IsAssociationExist && Association != null)
        {
            Init();
            return;
        }
        if (!IsAssociationExist)
        {
            return;
        }
        //уничтожение дубликата
        if (Association == null && IsAssociationExist)
        {
            Destroy(gameObject);
            IsAssociationExist = false;
            return;
        }

        if (Association == null)
        {
            return;
        }

        UpdateState();
	}

    private void UpdateState()
    {
        //копирование локальной ротации объекта в дубликат
        transform.localRotation = _associatedTransform.localRotation;
        
        //копиррование трасформа объекта в дубликат
        if (!IsRootObject)
        {
            // Copies world position and local scale; on the root, scale is left to the copy's own
            // transform.
            transform.position = _associatedTransform.position;
            transform.localScale = _associatedTransform.localScale;
        }
        else
        {
            transform.position = _associatedTransform.position;
        }
        
        //копиррование спрайта объекта в дубликат
        if (_spriteRenderer != null)
        {
            //если текущий спрайт пуст, то спрайт берется из источника. При этом спрайт источника обнуляется.
            if (_spriteRenderer.sprite == null && _associatedSpriteRenderer.sprite != null)
            {
                _spriteRenderer.sprite = _associatedSpriteRenderer.sprite;
                _spriteRenderer.color = _associatedSpriteRenderer.color;
                _associatedSpriteRenderer.sprite = null;
            }

            //копирование порядка вывода спрайта на экран
            if (_spriteRenderer.sortingLayerName.Length == 0)
            {
                _spriteRenderer.sortingLayerName = _associatedSpriteRenderer.sortingLayerName;
                _spriteRenderer.sortingLayerID = _associatedSpriteRenderer.sortingLayerID;
            }

            //копирование фильтра на цвет объека
            _spriteRenderer.color = _associatedSpriteRenderer.color;
        }

    }
}
