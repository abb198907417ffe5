/*
 * Builds sprite-glyph text as a single child, textObject, choosing text or textRus by
 * PUBLIC.language. With width above 0, words are wrapped into lines and paragraphs by createAbzac,
 * addAbzacLine and createLine. attachTo flattens each container's glyphs into the next level up,
 * so the final object holds the glyph sprites directly. Otherwise the whole string comes from one
 * getText call. The text is rebuilt on Awake, on init, when the language changes, and when a
 * property setter receives a new value. The property setters delete children with immediate,
 * edit-time destruction before redrawing.
 */
using UnityEngine;
using System.Collections;

public partial class ObjectText : ObjBase {

    [SerializeField]
    protected FONT.FontType fontType = FONT.FontType.BASE;
    [SerializeField]
    protected FONT.Align align;
    [SerializeField]
    protected FONT.VAlign valign = FONT.VAlign.TOP;

    [SerializeField]
    protected string text = "text eng";
    [SerializeField]
    protected string textRus = "text rus";
    [SerializeField]
    protected int size = 30;
    /// <summary>
    /// -1, or any value up to 0, disables wrapping; a positive width selects the paragraph layout
    /// in redraw.
    /// </summary>
    [SerializeField]
    protected int width = -1;

    /// <summary>
    /// Language of the last drawing; Update compares it with PUBLIC.language to detect a switch.
    /// </summary>
    protected Language language;

    protected GameObject textObject;


    protected void Awake() {
        // Clears anything left under this object before the first drawing.
        deleteChilds(this.gameObject);
        redraw();
    }



    public void init(int size, FONT.FontType fontType, FONT.Align align, StringLocalized text) {
        // The plain setters only store values; the single redraw at the end applies them all at
        // once.
        setSize(size);
        setFontType(fontType);
        setAlign(align);
        setText(text);
        redraw();
    }

    public void init(int size, FONT.FontType fontType, FONT.Align align, string text) {
        setSize(size);
        setFontType(fontType);
        setAlign(align);
        setTextAll(text);
        redraw();
    }

    public void setAlpha(float a) {
        if (textObject != null) {
            // Reaches only the direct children of textObject, which in the wrapped layout are the
            // glyph sprites themselves.
            for (int i = 0; i < textObject.transform.childCount; i++) {
                GameObject spr = textObject.transform.GetChild(i).gameObject;
                if (spr != null) {
                    SpriteTextureMap2D spriteTexMap2D = spr.GetComponent<SpriteTextureMap2D>();
                    
                    if (spriteTexMap2D != null) {
                        spriteTexMap2D.setAlpha(a);
                    }
                    else {
                        Debug.Log(spr.name + " has no SpriteTextureMap2D");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the bounding box, in the parent's local space, of all children's sprite rectangles.
    /// The first child seeds the box so the origin is not included, for example children 4 wide at
    /// x 0 and 10 give xMin -2, xMax 12, width 14. Every child needs a SpriteTextureMap2D.
    /// </summary>
    protected Rect getObjSize(GameObject objParent) {
        Rect r = new Rect();

        Vector3 scale = objParent.transform.localScale;

        for (int i = 0; i < objParent.transform.childCount; i++) {
            GameObject spr = objParent.transform.GetChild(i).gameObject;
            SpriteTextureMap2D spriteTexMap2D = spr.GetComponent<SpriteTextureMap2D>();

            Vector2 size = spriteTexMap2D.getSize();
            if (i == 0) {
                r.xMin = spr.transform.localPosition.x - size.x / 2;
                r.xMax = spr.transform.localPosition.x + size.x / 2;
                r.yMin = spr.transform.localPosition.y - size.y / 2;
                r.yMax = spr.transform.localPosition.y + size.y / 2;
            }

            r.xMin = Mathf.Min(r.xMin, spr.transform.localPosition.x - size.x / 2);
            r.xMax = Mathf.Max(r.xMax, spr.transform.localPosition.x + size.x / 2);
            r.yMin = Mathf.Min(r.yMin, spr.transform.localPosition.y - size.y / 2);
            r.yMax = Mathf.Max(r.yMax, spr.transform.localPosition.y + size.y / 2);
        }

        r.x *= scale.x;
        r.y *= scale.y;

        return r;
    }

    protected void attachTo(GameObject objFrom, GameObject objTo) {
        // The children are gathered first because reparenting them while iterating would shift the
        // child indices.
        ArrayList array = new ArrayList();
        for (int i = 0; i < objFrom.transform.childCount; i++) {
            array.Add(objFrom.transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < array.Count; i++) {
            GameObject obj = (GameObject)array[i];
            obj.transform.parent = objTo.transform;
            obj.layer = objTo.layer;
        }
        // objFrom is empty after the move and is removed.
        Delete(objFrom);
    }

    protected GameObject createLine(ArrayList array, float width, float spaceWidth, bool forcedScretch) {
        GameObject objLine = new GameObject("text-line");

        float px = 0;
        
        float sw = 0;
        for (int i = 0; i < array.Count; i++) {
            GameObject obj = (GameObject)array[i];                        
            // Total word width in the caller's units, with each word's own scale applied.
            sw += getObjSize(obj).width * obj.transform.localScale.x;
        }

        if (forcedScretch || (array.Count > 1 &&  sw / width > 0.8f)) {
            // Spaces widen to fill the line when forced or when words already fill more than 80%,
            // for example width 100, words 85, 4 words give spaces of 5; overfull lines get 0.
            spaceWidth = Mathf.Max(0, (width - sw) / (array.Count - 1));
        }

        for (int i = 0; i < array.Count; i++) {
            GameObject obj = (GameObject)array[i];
            float w = getObjSize(obj).width;
            // The line takes the word's scale so glyph offsets stay in unscaled units; the space
            // is divided by that scale when advancing px.
            objLine.transform.localScale = obj.transform.localScale;
            obj.transform.parent = objLine.transform;
            // Each word is placed with its centre at the running offset plus half its width, so
            // words sit left to right from the line origin.
            obj.transform.localPosition = (px + w / 2) * Vector3.right;
            
            px += w + spaceWidth / objLine.transform.localScale.x;            
            attachTo(obj, objLine);
        }

        return objLine;
    }

    /// <summary>
    /// Lays out one paragraph: words joined by createLine into lines no wider than width (a longer
    /// word stands alone), stacked downward from the origin by the space height and aligned as the
    /// text asks. The returned object holds the glyph sprites; abzacSize is its width and height.
    /// </summary>
    protected GameObject createAbzac(string text, float width, Vector2 spaceSize, out Vector2 abzacSize) {
        GameObject objAbzac = new GameObject("text-abzac");
        ArrayList words = new ArrayList();
        float lineWidth = 0;
        float maxWidth = 0;
        int lineCount = 0;

        // Repeated spaces produce no empty words.
        foreach (string word in text.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries)) {
            GameObject objWord = getText(size, fontType, FONT.Align.CENTER, FONT.VAlign.MIDDLE, word);
            float w = getObjSize(objWord).width;
            if (words.Count > 0 && lineWidth + spaceSize.x + w > width) {
                maxWidth = Mathf.Max(maxWidth, addAbzacLine(objAbzac, words, width, spaceSize, lineCount++));
                words = new ArrayList();
                lineWidth = 0;
            }
            lineWidth += (words.Count > 0 ? spaceSize.x : 0) + w;
            words.Add(objWord);
        }
        if (words.Count > 0) {
            maxWidth = Mathf.Max(maxWidth, addAbzacLine(objAbzac, words, width, spaceSize, lineCount++));
        }

        // The height counts whole lines, so an empty paragraph is (0, 0).
        abzacSize = new Vector2(maxWidth, lineCount * spaceSize.y);
        return objAbzac;
    }

    /// <summary>
    /// Puts line n of a paragraph in place and moves its glyphs into the paragraph; returns its width.
    /// </summary>
    private float addAbzacLine(GameObject objAbzac, ArrayList words, float width, Vector2 spaceSize, int n) {
        GameObject objLine = createLine(words, width, spaceSize.x, false);
        Rect r = getObjSize(objLine);
        // Centre alignment shifts the line so its box is centred on the paragraph origin; LEFT
        // puts its left edge there and RIGHT its right edge.
        float x = -(r.xMin + r.xMax) / 2;
        if (align == FONT.Align.LEFT) {
            x = -r.xMin;
        } else if (align == FONT.Align.RIGHT) {
            x = -r.xMax;
        }
        objLine.transform.position = objAbzac.transform.position + new Vector3(x, -n * spaceSize.y - spaceSize.y / 2, 0);
        attachTo(objLine, objAbzac);
        return r.width;
    }

    /// <summary>
    /// Overridable glyph source; ObjectTextMaterial supplies glyphs from a material's atlas
    /// instead.
    /// </summary>
    protected virtual GameObject getText(int size, FONT.FontType fontType, FONT.Align align, FONT.VAlign valign, string text) {
        return FONT.getText(size, fontType, align, valign, text);
    }

    protected virtual Vector2 getSpaceSize(int size) {
        return FONT.getSpaceSize(size);
    }

    public void redraw(float width) {
        string t = text;
        language = PUBLIC.language;
        if (language == Language.Russian) {
            t = textRus;
        }

        if (textObject != null) {
            Delete(textObject);
        }

        Vector2 spaceSize = getSpaceSize(size);
        Vector2 abzacSize = Vector2.zero;

        char symb = '\n';
        // A backslash anywhere in the text makes it the paragraph separator instead of newline.
        if (t.Contains("\\")) {
            symb = '\\';
        }

        string[] abzacs = t.Split(symb);

        if (abzacs != null && abzacs.Length > 1) {
            textObject = new GameObject();
            float p = 0;
            for (int i = 0; i < abzacs.Length; i++) {
                GameObject abzac = createAbzac(abzacs[i], width, spaceSize, out abzacSize);
                // Paragraphs stack downward by each one's measured height, with no extra gap
                // between them.
                abzac.transform.position = textObject.transform.position + p * Vector3.down;
                p += abzacSize.y;
                attachTo(abzac, textObject);
                Delete(abzac);
            }
        }
        else {
            textObject = createAbzac(t, width, spaceSize, out abzacSize);
        }

        textObject.name = "text-data";

        // Positioned in world space before parenting, so the text sits on this object's origin.
        textObject.transform.position = transform.position;
        textObject.transform.parent = transform;
        textObject.layer = gameObject.layer;
    }

    protected void setLayer(GameObject obj) {
        if (obj != null) {
            obj.layer = this.gameObject.layer;
        }
        if (obj.transform.childCount > 0) {
            for (int i = 0; i < obj.transform.childCount; i++) {
                setLayer(obj.transform.GetChild(i).gameObject);
            }
        }
    }

    public void redraw() {      
        Quaternion angle = new Quaternion();
        if (textObject != null) {
            // The previous text's rotation is carried over to the rebuilt object.
            angle = textObject.transform.rotation;
        }

        if (width > 0) {
            redraw(width);
        }
        else {
            string t = text;
            language = PUBLIC.language;
            if (language == Language.Russian) {
                t = textRus;
            }

            if (textObject != null) {
                Delete(textObject);
            }

            // Only this unwrapped path uses valign; wrapped words are always built centred.
            textObject = getText(size, fontType, align, valign, t);

            textObject.transform.position = transform.position;
            textObject.transform.parent = transform;
        }

        Vector3 parentScale = getScale();
        Vector3 scale = textObject.transform.localScale; 
        // Multiplies the text's own scale by the combined scale of this object and all its
        // ancestors, for example 2 under a 0.5 parent gives a factor of 1.
        textObject.transform.localScale = new Vector3(scale.x * parentScale.x, scale.y * parentScale.y, scale.z * parentScale.z);
        textObject.transform.rotation = angle;

        setLayer(gameObject);
    }

    protected Vector3 getScale() {
        return getScale(this.gameObject);
    }

    /// <summary>
    /// Recursive product of localScale up to the root, one component at a time.
    /// </summary>
    protected Vector3 getScale(GameObject obj) {
        Vector3 scale = obj.transform.localScale;

        if (obj.transform.parent != null) {
            Vector3 parentScale = getScale(obj.transform.parent.gameObject);
            scale.x *= parentScale.x;
            scale.y *= parentScale.y;
            scale.z *= parentScale.z;
        }

        return scale;
    }

    public void setTextAll(string txt) {
        text = txt;
        textRus = txt;
    }

    public void setText(string text, string textRus) {
        this.text = text;
        this.textRus = textRus;
    }

    public void setText(StringLocalized strLoc) {
        this.text = strLoc.en;
        this.textRus = strLoc.ru;
    }

    public void setText_Rus(string textR) {
        this.textRus = textR;
    }

    public void setFontType(FONT.FontType type) {
        this.fontType = type;
    }

    public void setAlign(FONT.Align align) {
        this.align = align;
    }

    public void setVAlign(FONT.VAlign valign) {
        this.valign = valign;
    }

    public void setSize(int fontSize) {
        this.size = fontSize;
    }

    public void setWidth(int width) {
        this.width = width;
    }

    public FONT.FontType FontType {
        get { return fontType; }
        set {
            // Each property redraws only on a real change, after clearing children immediately and
            // nulling textObject so redraw does not delete it again.
            if (value != fontType) {
                deleteChildsInEdit(this.gameObject);
                textObject = null;
                setFontType(value);
                redraw();
            }
        }        
    }

    public FONT.Align FontAlign {
        get { return align; }
        set {
            if (value != align) {
                deleteChildsInEdit(this.gameObject);
                textObject = null;
                setAlign(value);
                redraw();
            }
        }
    }

    public FONT.VAlign FontVAlign {
        get { return valign;}
        set {
            if (value != valign) {
                deleteChildsInEdit(this.gameObject);
                textObject = null;
                setVAlign(value);
                redraw();
            }
        }
    }

    public int FontSize {
        get { return size; }
        set {
            if (value != size) {
                deleteChildsInEdit(this.gameObject);
                textObject = null;
                setSize(value);
                redraw();
            }

        }
    }

	
    public int TextWidth {
        get { return width; }
        set {
            if (value != width) {
                deleteChildsInEdit(this.gameObject);
                textObject = null;
                setWidth(value);
                redraw();
            }

        }
    }

    public string Text {
        get { return text; }
        set {
            if (value != text) {
                deleteChildsInEdit(this.gameObject);
                textObject = null;
                setText(value, textRus);
                redraw();
            }
        }
    }

    public string TextRus {
        get { return textRus; }
        set {
            if (value != textRus) {
                // Rebuilds only while Russian is showing; otherwise the new value is stored for
                // later.
                language = PUBLIC.language;
                if (language == Language.Russian) {
                    deleteChildsInEdit(this.gameObject);
                    textObject = null;
                }
                setText_Rus(value);
                if (language == Language.Russian) {
                    redraw();
                }
            }
        }
    }

    protected static void deleteInEdit(GameObject gameObj) {

        // Depth-first from the last index, so removing a child does not shift the indices still to
        // visit.
        for (int i = gameObj.transform.childCount - 1; i >= 0; i--) {
            GameObject childObj = gameObj.transform.GetChild(i).gameObject;
            deleteInEdit(childObj);
        }

        MeshFilter meshFilter = gameObj.GetComponent<MeshFilter>();
        if (meshFilter != null && meshFilter.sharedMesh != null) {
            // Generated meshes are cleared and destroyed explicitly so they do not outlive their
            // objects.
            meshFilter.sharedMesh.Clear();
            DestroyImmediate(meshFilter.sharedMesh);
        }

        DestroyImmediate(gameObj); 
        if (meshFilter != null) {
            DestroyImmediate(meshFilter);
        }
    }

    protected static void deleteChildsInEdit(GameObject obj) {
        for (int i = obj.transform.childCount - 1; i >= 0; i--) {
            deleteInEdit(obj.transform.GetChild(i).gameObject);
        }
    }

    protected static void deleteChilds(GameObject obj) {
        for (int i = obj.transform.childCount - 1; i >= 0; i--) {
            Delete(obj.transform.GetChild(i).gameObject);
        }
    }

    protected void Update() {
        // A language switch anywhere redraws this text on the next frame.
        if (language != PUBLIC.language) {
            redraw();
        }
    }
}
