/*
 * Stretches the object to the screen every frame. Start picks one resize routine from the
 * components present: a Sprite2D first, then a SpriteTextureMap2D, and otherwise the transform's
 * scale. Update calls that routine every frame, so the fit follows screen size changes. With
 * proportional set and both axes fitted, the Y pass runs last, so both sides end up taken from the
 * height.
 */
using UnityEngine;
using System;

// фитит фон под экран (текстура, спрайт, объект)
// только для ресайза пока
public class ObjectFitToScreen : ObjBase
{
    public bool fitX = true;   // фит по X
    public bool fitY = true; // фит по Y 
    public bool proportional = false; // растягивать ли пропорционально

    private Action onResize;

    private Sprite2D spr;
    private SpriteTextureMap2D sprTex;
    private Vector3 scale;


    void Start()
    {
        spr = GetComponent<Sprite2D>();

        // меняем спрайт
        if (spr != null)
        {
            onResize = onResizeSprite2D;
        }
        else
        {
            // меняем текстуру
            sprTex = GetComponent<SpriteTextureMap2D>();
            if (sprTex != null)
            {
                onResize = onResizeSpriteTextureMap;
            }
            else
            {
                onResize = onResizeObj;
                // The scale is saved only once, so each frame multiplies the original scale and
                // the factors never build up.
                scale = transform.localScale;
            }

            
        }


        // выполняем
        onResize();
    }


    void Update()
    {
        onResize();
    }

    // непосредственный ресайз
    private void onResizeSprite2D()
    {
        Vector2 size = spr.getSize();
        if (fitX)
        {
            size.x = TouchObject.screenToWorldX(Screen.width);
            if (proportional) size.y = size.x;
        }
        if (fitY)
        {
            size.y=TouchObject.screenToWorldX(Screen.height);
            if (proportional) size.x = size.y;
        }

        spr.setSize(size);
    }

    private void onResizeSpriteTextureMap()
    {
        Vector2 size = sprTex.getSize();
        // An axis whose current size is 0 is left as it is, even when fitting is on for it.
        if (fitX && size.x!=0)
        {
            size.x = TouchObject.screenToWorldX(Screen.width);
            if (proportional) size.y = size.x;
        }
        if (fitY && size.y!=0)
        {
            size.y=TouchObject.screenToWorldY(Screen.height);
            if (proportional) size.x = size.y;
        }

        sprTex.setSize(size);
    }

    private void onResizeObj()
    {
        float xCoef = 1;
        float yCoef = 1;
        if (fitX)
        {
            // The factor is the screen width in world units over the camera's target width: 1200
            // over 1000 gives 1.2, turning a scale x of 2 into 2.4.
            xCoef = TouchObject.screenToWorldX(Screen.width) / Camera2D.targetWidth; 
            if (proportional) yCoef = xCoef;
        }
        if (fitY)
        {
            yCoef = TouchObject.screenToWorldX(Screen.height) / Camera2D.targetHeight;
            if (proportional) xCoef = yCoef;
        }

        transform.localScale = new Vector3(scale.x * xCoef, scale.y * yCoef, scale.z);
    }
}
