/*
 * Plays short overlay effects on puzzle tiles, each a copy of the tile's sprite. A create call
 * first checks a shared list of tile GameObjects, so a tile carries at most one effect of either
 * kind at a time. A coroutine then spawns the first prefab, animates it or waits, and finally
 * removes the tile from the list and destroys the effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Manager_Effect : MonoBehaviour
{
    // 외부접근
    // Singletone
    public static Manager_Effect Instance { get { return m_this; } }

    public Color TestColor;

    // 이펙트 머티리얼 리스트
    public List<Material> List_Effect_Materials = new List<Material>();
    // 여러 이펙트 추가
    public List<Control_Effect> List_Effect_Prefabs = new List<Control_Effect>();

    // 내부
    // Sigletone
    private static Manager_Effect m_this = null;

    // 매니저 관리 오브젝트, 중복 확인 및 이펙트 처리용
    public List<GameObject> List_PlayEffectObjets = new List<GameObject>();

    /// <summary>
    /// Only the first instance becomes the static singleton; later instances return early and leave
    /// it unchanged.
    /// </summary>
    void Awake()
    {
        // 매니저 단일 인스턴스 처리
        if (Instance != null)
            return;

        m_this = this;
    }

    public void Create_Effect_Placed(Unit_Tile unit)
    {
        // 리스트에 해당 인스턴스가 없는지 확인
        if (List_PlayEffectObjets.IndexOf(unit.gameObject) == -1)
        {
            // The tile is registered before the coroutine starts, so a repeat call in the same
            // frame is rejected.
            List_PlayEffectObjets.Add(unit.gameObject);
            _ = StartCoroutine(Process_Create_Effect_Placed(unit));
        }
    }

    public void Create_Effect_DragOn(Unit_Tile unit)
    {
        // 리스트에 해당 인스턴스가 없는지 확인
        if (List_PlayEffectObjets.IndexOf(unit.gameObject) == -1)
        {
            List_PlayEffectObjets.Add(unit.gameObject);
            _ = StartCoroutine(Process_Create_Effect_DragOn(unit));
        }
    }

    IEnumerator Process_Create_Effect_DragOn(Unit_Tile unit)
    {
        Control_Effect effect = Instantiate(List_Effect_Prefabs[0]);
        // Parenting to the sprite with local z -50 keeps the overlay aligned with the dragged
        // sprite.
        effect.transform.SetParent(unit.MySprite.transform);
        effect.transform.localPosition = new Vector3(0, 0, -50);
        effect.transform.localScale = Vector3.one;

        SpriteRenderer ren = effect.GetComponent<SpriteRenderer>();
        ren.sprite = unit.MySprite.sprite;

        // Reading ren.material gives this renderer its own material copy, so the tint does not
        // leak to other effects; it is destroyed in the cleanup below.
        ren.material.SetColor("_TintColor", TestColor);

        // The overlay stays for as long as the tile remains in Move_Drag, checked once per frame.
        while (unit.Current_State == Unit_State.Move_Drag)
        {
            yield return 0;
        }

        List_PlayEffectObjets.Remove(unit.gameObject);

        Destroy(ren.material);
        Destroy(effect.gameObject);
    }

    // 사용중인 이펙트
    IEnumerator Process_Create_Effect_Placed(Unit_Tile unit)
    {
        Control_Effect effect = Instantiate(List_Effect_Prefabs[0]);
        effect.transform.SetParent(unit.transform);
        effect.transform.localPosition = new Vector3(0, 0, -100);
        effect.transform.localScale = Vector3.one;

        SpriteRenderer ren = effect.GetComponent<SpriteRenderer>();
        ren.sprite = unit.MySprite.sprite;

        // The tint fades to dim grey at alpha 0.2 over 0.2 s, then the second tween, delayed 0.2
        // s, fades it to alpha 0 by 0.35 s.
        iTween.ColorTo
        (
            effect.gameObject,
            iTween.Hash
            (
                "namedcolorvalue", iTween.NamedValueColor._TintColor,
                "color", new Color(.1f, .1f, .1f, .2f),
                "time", 0.2f,
                "easetype", iTween.EaseType.linear
                )
            );

        iTween.ColorTo(
            effect.gameObject,
            iTween.Hash("delay", 0.2f,
            "namedcolorvalue", iTween.NamedValueColor._TintColor,
                "color", new Color(.1f, .1f, .1f, 0f),
                "time", 0.15f,
                "easetype", iTween.EaseType.easeOutCirc));

        iTween.ScaleTo
        (
            effect.gameObject,
            iTween.Hash
            (
                "scale", new Vector3(1.2f, 1.2f, 1.2f),
                "time", 0.5f,
                "easetype", iTween.EaseType.easeOutBack
                )
            );

        // The wait runs just past the 0.5 s scale tween, the longest of the three, and one more
        // frame passes before cleanup.
        yield return new WaitForSeconds(0.51f);

        yield return 0;

        List_PlayEffectObjets.Remove(unit.gameObject);

        Destroy(effect.gameObject);
    }
}
