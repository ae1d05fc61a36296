/*
 * Touch priority bands. Each level starts at a base value, and the next three values each sit one
 * tenth of the base lower. Example: L3 (100) has offset 10, giving TH_PRT_BLACK 100, TH_PRT_BG 90,
 * TH_PRT_ITEM 80 and TH_PRT_BTN 70. L4 (10) gives 10, 9, 8 and 7.
 */
using UnityEngine;

using BBGamelib;
namespace VALVIDOR.Shared
{
public struct BBUITouchPriority
{
    public static BBUITouchPriority L0 = new BBUITouchPriority(100000);
    public static BBUITouchPriority L1 = new BBUITouchPriority(10000);
    public static BBUITouchPriority L2 = new BBUITouchPriority(1000);
    public static BBUITouchPriority L3 = new BBUITouchPriority(100);
    public static BBUITouchPriority L4 = new BBUITouchPriority(10);

    public readonly int TH_PRT_BLACK;
    public readonly int TH_PRT_BG;
    public readonly int TH_PRT_ITEM;
    public readonly int TH_PRT_BTN;

    public BBUITouchPriority(int prt)
    {
        // Integer division; a base below 10 gives an offset of 0, so all four values would be
        // equal.
        int offset = prt / 10;

        TH_PRT_BLACK = prt;

        TH_PRT_BG = TH_PRT_BLACK - offset;
        TH_PRT_ITEM = TH_PRT_BG - offset;
        TH_PRT_BTN = TH_PRT_ITEM - offset;
    }
}
}
