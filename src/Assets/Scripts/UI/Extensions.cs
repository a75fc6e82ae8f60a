/*
 * Extension helpers for reflection, UI panels and transforms. They read a member's declared type,
 * scroll a clipped panel so a given point is in view, fade a panel's alpha over time as a
 * coroutine, and search a transform's descendants depth-first for a name substring.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Parse;
using UnityEngine;

public static class Extensions
{
    public static Type GetPropertyOrFieldType(this MemberInfo memberInfo)
    {
        // Members that are neither properties nor fields, such as methods or events, give null.
        PropertyInfo propertyInfo = memberInfo as PropertyInfo;
        if(propertyInfo != null)
        {
            return propertyInfo.PropertyType;
        }

        FieldInfo fieldInfo = memberInfo as FieldInfo;
        return fieldInfo != null ? fieldInfo.FieldType : null;
    }

    public static void TeleportToPosition(this UIPanel panel, Vector3 position)
    {
        // The panel moves by minus the position while its clip offset moves by plus it, so the
        // clip region stays on the point. For example, (100, 50) puts the panel at (-100, -50)
        // with offset (100, 50). Z is reset to 0.
        panel.transform.localPosition = new Vector3(-position.x, -position.y, 0f);
        panel.clipOffset = new Vector2(position.x, position.y);
    }

    public static IEnumerator Fade(this UIPanel panel, float targetAlpha, float time)
    {
	    // Prevent short animations from causing problems
	    if (time < 0.016f)
	    {
		    panel.alpha = targetAlpha;
		    yield break;
	    }
		    
        float endTime = Time.time + time;
        float alphaStart = panel.alpha;
        float alphaEnd = Mathf.Clamp01(targetAlpha);

        while (Time.time < endTime)
        {
            // Progress runs from 0 to 1 over the duration. For example, with time 0.5 and 0.25 s
            // left, tweenValue is 0.5.
            float tweenValue = 1f - ((endTime - Time.time) / time);
            panel.alpha = Mathf.Lerp(alphaStart, alphaEnd, tweenValue);

            yield return false;
        }

        // Snaps to the exact target at the end. Unlike alphaEnd, this value is not clamped.
        panel.alpha = targetAlpha;
    }

    // This function does a substring match that is case sensitive
    public static Transform FindChildSubstringMatch(this Transform transform, string substring)
    {
        // Preorder search: each child is tested before its descendants, and an earlier sibling's
        // whole subtree is searched before later siblings. Null means nothing matched.
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);

            if (child.name.Contains(substring))
            {
                return child;
            }
            
            if (child.childCount > 0)
            {
                Transform matchingChild = child.FindChildSubstringMatch(substring);
                if (matchingChild != null)
                {
                    return matchingChild;
                }
            }
        }

        return null;
    }
}
