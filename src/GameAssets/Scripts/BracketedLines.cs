/*
 * Builds bracket shapes for the sheet from copies of one thin line prefab, each copy stretched
 * through its local scale and placed under a new empty container object. CreateBracket and
 * CreateHBracket make the container and call CreateLine for a main horizontal line at the origin
 * plus up to two side lines. Their overloads that take a parent then attach the container and set
 * its local position. The prefab is loaded from Resources on first use and cached in a static
 * field.
 */
using UnityEngine;

/// <summary>
/// Creates simple bracket structures out of thin line prefabs. You can change the width and the height of
/// the lines. It is actually quite easy to scale them wrong, so be aware of that.
/// </summary>
public static class BracketedLines
{
    private static GameObject _horizontalLinePrefab;

    private static GameObject horizontalLinePrefab
    {
        get
        {
            // Loading repeats while the cached reference is null, so a resource that fails to load
            // is looked up again on every access rather than only once.
            if (_horizontalLinePrefab == null)
            {
                _horizontalLinePrefab = Resources.Load<GameObject>(
                    "Sheet/Sheet Prefabs/Horizontal Thin Line Prefab");
            }

            return _horizontalLinePrefab;
        }
    }

    public static Transform CreateBracket(
        Transform parent,
        Vector3 localPosition,
        float bracketWidth, 
        float bracketHeight,
        float lineThickness,
        bool createBegin = true,
        bool createEnd = true)
    {
        var bracket = CreateBracket(bracketWidth, bracketHeight, lineThickness, createBegin, createEnd);
        // Passing false keeps the container's own local transform instead of preserving its world
        // placement under the new parent.
        bracket.SetParent(parent, false);
        bracket.localPosition = localPosition;
        return bracket;
    }

    public static Transform CreateBracket(
        float bracketWidth, 
        float bracketHeight,
        float lineThickness,
        bool createBegin = true,
        bool createEnd = true)
    {
        var containerGO = new GameObject("Bracket");
        var entirety = containerGO.transform;
        
        CreateLine(bracketWidth, lineThickness, entirety, 0,0);
        // Side lines are inset by half the thickness from each end and shifted down by half their
        // height; e.g. width 100, height 40, thickness 5 puts them at x -47.5 and 47.5, y -20.
        if(createBegin)
        CreateLine(lineThickness, bracketHeight, entirety, -bracketWidth / 2f + lineThickness / 2f, -bracketHeight / 2f);
        if(createEnd)
        CreateLine(lineThickness, bracketHeight, entirety, bracketWidth / 2f - lineThickness / 2f, -bracketHeight / 2f);

        return entirety;
    }

    public static Transform CreateHBracket(
        Transform parent,
        Vector3 localPosition,
        float bracketWidth, 
        float bracketHeight,
        float mainLineThickness,
        float sideLineThickness)
    {
        var bracket = CreateHBracket(bracketWidth, bracketHeight, mainLineThickness, sideLineThickness);
        bracket.SetParent(parent, false);
        bracket.localPosition = localPosition;
        return bracket;
    }
    
    public static Transform CreateHBracket(
        float bracketWidth, 
        float bracketHeight,
        float mainLineThickness,
        float sideLineThickness)
    {
        var containerGO = new GameObject("HBracket");
        var entirety = containerGO.transform;
        
        CreateLine(bracketWidth, mainLineThickness, entirety, 0,0);
        // Unlike CreateBracket, both side lines are always made and stay centred on y 0.
        CreateLine(sideLineThickness, bracketHeight, entirety,
            -bracketWidth / 2f + sideLineThickness / 2f, 0);
        CreateLine(sideLineThickness, bracketHeight, entirety,
            bracketWidth / 2f - sideLineThickness / 2f, 0);
        
        return entirety;
    }

    public static Transform CreateLine(float lineWidth, float lineHeight, Transform parent, float x, float y)
    {
        var line = UnityEngine.Object.Instantiate(horizontalLinePrefab).transform;
        line.SetParent(parent, false);
        line.localScale = new Vector3(lineWidth, lineHeight, 1);
        line.localPosition = new Vector3(x, y, 0);
        return line;
    }
}
