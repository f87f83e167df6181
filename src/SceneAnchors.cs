using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Componente que controla la distribución de las criaturas sobre
/// las anclas, de tal modo que se intenta que siempre queden centradas.
/// Aplica también las transformaciones correspondientes al objeto que
/// pueda haber en escena.
/// </summary>
public class SceneAnchors : MonoBehaviour
{
    /// <summary>
    /// Clase privada para facilitar el ordenamiento de criaturas por altura.
    /// </summary>
    private class TempForSorting
    {
        public GameObject mGO;
        public float mHeight;
    }

    /// <summary>
    /// Valor límite antes de considerar a las criaturas como altas.
    /// </summary>
    private float CHARACTER_HEIGHT_THRESHOLD = 1.8f;
    /// <summary>
    /// Valor calculado como la mediana de las alturas de las criaturas.
    /// </summary>
    private float mMedianHeight;
    /// <summary>
    /// ¿Son las criaturas lo suficientemente altas como para que haya
    /// que mover los charactersAssets hacia arriba?.
    /// </summary>
    public bool IsMedianCharacterHigh { get { return mMedianHeight > CHARACTER_HEIGHT_THRESHOLD; } }

    /// <summary>
    /// Reordena la lista de las criaturas en tal modo para encontrar
    /// la mediana de la altura de las mismas. Además, aplica la
    /// corrección del offset para que las criaturas no queden por
    /// debajo del suelo.
    /// </summary>
    /// <param name="_creatures"></param>
    /// <returns></returns>
    private List<GameObject> __adjustHeight(List<GameObject> _creatures)
    {
        // Each creature's height is the top of the "Model" box collider (center plus half size)
        // scaled by the model's Y scale, plus the model's default height offset. Example: center
        // 0.5, size 1.0, scale 2 and offset 0.1 give (0.5 + 0.5) * 2 + 0.1 = 2.1.
        var list = new List<TempForSorting>();
        // Calcular todas las alturas considerando los collider así como
        // la escala.
        foreach (var c in _creatures)
        {
            var scale = c.GetComponent<Creature>().Anim.Prefab.transform.Find("Model").localScale.y;
            var bxc = c.GetComponent<Creature>().Anim.Prefab.transform.Find("Model").GetComponent<BoxCollider>();
            var ae = c.GetComponent<Creature>().Anim.Prefab.GetComponentInChildren<AEEventsController>();

            list.Add(new TempForSorting());
            list[list.Count - 1].mGO = c;
            list[list.Count - 1].mHeight = ((bxc.center.y + bxc.size.y / 2) * scale) + ae.m_kActionsData.m_fModelDefaultHeight;
        }
        // The list is sorted ascending by height, so the caller gets the creatures shortest first.
        list = list.OrderBy(w => w.mHeight).ToList();
        // Establecer que la mediana es la segunda criatura de la lista ordenada.
        // Si hay algún error, tomar la primera, o el valor por defecto.
        if (list.Count > 2)
        {
            // With three or more creatures the second shortest is used as the median, not the true
            // middle value. With one or two the shortest is used. With none the previous median is
            // kept.
            mMedianHeight = list[1].mHeight;
        }
        else if (list.Count > 0)
        {
            mMedianHeight = list[0].mHeight;
        }

        var newList = new List<GameObject>();
        foreach (var l in list)
            newList.Add(l.mGO);
        return newList;
    }
    /// <summary>
    /// Posiciona las criaturas sobre las anclas y modifica la posición
    /// del objeto (si existe), subiéndolo un poco para que quede visualmente
    /// mucho más cerca de la criatura.
    /// </summary>
    public void create(List<GameObject> _characters, GameObject _object, bool _areEnemies, GameObject _avatar)
    {
        // The sorted order fixes which anchor each creature takes, so enemies are reversed
        // afterwards to put the tallest first.
        var oList = __adjustHeight(_characters);

        if (_areEnemies)
            oList.Reverse();
        // Mover la criatura boss al final de la lista
        for (int i = oList.Count - 1; i >= 0; i--)
        {
            Creature c = oList[i].GetComponent<Creature>();
            if (c.IsBoss || c.IsMiniBoss)
            {
                oList.Add(oList[i]);
                oList.RemoveAt(i);
            }
        }
        // Buscar todos los anchor que tiene el charactersAssets
        var anchors = gameObject.transform.GetComponentsInChildren<Transform>();
        // Colocar en cada ancla la criatura correspondiente
        for (int i = 1; i <= oList.Count; i++)
        {
            Creature c = oList[i - 1].GetComponent<Creature>();
            var aName = "anchor" + i;
            if (c.IsBoss || c.IsMiniBoss)
                aName = "anchorBoss";

            foreach (var a in anchors)
            {
                if (a.name == aName)
                {
                    // The creature's parent is reparented, not the creature itself, with
                    // worldPositionStays false so it takes the anchor's local position.
                    oList[i - 1].transform.parent.SetParent(a.transform, false);
                    break;
                }
            }
        }

        // Modificar el padre del objeto si existe
        anchors = gameObject.transform.GetComponentsInChildren<Transform>();
        foreach (var a in anchors)
        {
            if (a.name == "avatar" && _avatar != null)
            {
                _avatar.transform.parent.SetParent(a.transform, false);
            }
            else if (a.name == "object" && _object != null)
            {
                _object.transform.SetParent(a.transform, false);
                break;
            }
        }
    }
}
