/*
 * Pairs a card sprite with a color as one serializable entry for the inspector.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class KitCardColor
{
    public Sprite CardSprite;
    public Color Color;
}
