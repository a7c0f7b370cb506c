// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): the line graphics keep their points
// and thickness, UICircle keeps its material, and HorizontalScrollSnap pages through the children of
// its content (the ScrollRect's content on the same object, else its own children), moving the
// content one page width per page. There is no renderer, so nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] Vector2[] m_points = new Vector2[0];
        [SerializeField] float lineThickness = 2f;

        public Vector2[] Points { get { return m_points; } set { m_points = value; } }
        public float LineThickness { get { return lineThickness; } set { lineThickness = value; } }
    }

    public class UILineTextureRenderer : MaskableGraphic
    {
        [SerializeField] Vector2[] m_points = new Vector2[0];
        [SerializeField] float lineThickness = 2f;
        [SerializeField] Sprite m_Sprite;

        public Vector2[] Points { get { return m_points; } set { m_points = value; } }
        public float LineThickness { get { return lineThickness; } set { lineThickness = value; } }
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class UICircle : MaskableGraphic
    {
        [SerializeField] Material m_Material;

        /// <summary>The material; unset, a blank one with a small blank texture, as the tiled art had.</summary>
        public Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material { name = "UICircle", mainTexture = new Texture2D(4, 4) };
                return m_Material;
            }
            set { m_Material = value; }
        }

        public void SetMaterialDirty() { }
    }

    public class HorizontalScrollSnap : MonoBehaviour
    {
        [SerializeField] int startingScreen;
        int currentPage;

        /// <summary>The page Init opens on.</summary>
        public int StartingScreen { get { return startingScreen; } set { startingScreen = value; } }

        /// <summary>The page shown now.</summary>
        public int CurrentPage { get { return currentPage; } }

        Transform Content
        {
            get
            {
                ScrollRect scroll = GetComponent<ScrollRect>();
                return scroll != null && scroll.content != null ? scroll.content : transform;
            }
        }

        int PageCount { get { return Content.childCount; } }

        /// <summary>Takes the pages as they are now and opens the starting page.</summary>
        public void Init() { GoToScreen(startingScreen); }

        public void GoToScreen(int screenIndex)
        {
            currentPage = Mathf.Clamp(screenIndex, 0, Mathf.Max(0, PageCount - 1));
            RectTransform content = Content as RectTransform;
            if (content == null || content == transform) return;
            float pageWidth = ((RectTransform)transform).sizeDelta.x;
            content.anchoredPosition = new Vector2(-currentPage * pageWidth, content.anchoredPosition.y);
        }

        public void NextScreen() { GoToScreen(currentPage + 1); }

        public void PreviousScreen() { GoToScreen(currentPage - 1); }
    }
}
