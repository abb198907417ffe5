/*
 * Builds text like ObjectText, but takes glyphs from the atlas named by fontMaterial instead of a
 * FONT.FontType, with sizes relative to a base of 100. Changing the material clears the children
 * and redraws.
 */
using UnityEngine;

public class ObjectTextMaterial : ObjectText {

    [SerializeField]
    protected Material fontMaterial;

    private int sizeBase = 100;

    protected override GameObject getText(int size, FONT.FontType fontType, FONT.Align align, FONT.VAlign valign, string text) {
        string materialName = fontMaterial.name;
        string textureName = fontMaterial.mainTexture.name;
        return FONT.getText(size, materialName, textureName, align, valign, sizeBase, text);
    }

    protected override Vector2 getSpaceSize(int size) {
        TextureMapPlist plist = ResourceManager.getAtlas(fontMaterial.name);
        // The width of a space comes from the atlas sprite for 'I', scaled by size/sizeBase, for
        // example size 30 with a 20x80 sprite gives 6x24.
        Vector2 defSize = plist.getItem(FONT.getPicName('I')).spriteSize;
        float scale = (float)size / (float)sizeBase;
        return defSize * scale;
    }

    public Material FontMaterial {
        get { return fontMaterial; }
        set { 
            if (value != fontMaterial) {
                fontMaterial = value;
                deleteChildsInEdit(this.gameObject);
                textObject = null;
                redraw();
            }
        }
    }
}
