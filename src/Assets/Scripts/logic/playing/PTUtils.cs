/*
 * Helpers shared by the tile classes. One builds the standard tile view: a tile-sized node,
 * anchored at the bottom centre, holding a sprite scaled to the tile width. The other plays a
 * drop-down sound and a one-shot cloud animation on the map's effects layer.
 */
using UnityEngine;
using BBGamelib;
namespace valvidor.piggy.carrot.logic.playing
{
public class PTUtils
{
    public PTUtils()
    {
    }

    public static PTImageView CtImageView(string imageFile, Grid grid)
    {
        var spt = new CCSprite(imageFile);
        // Example: a 128-pixel-wide image with a tile width of 64 gets scale 0.5.
        spt.scale = PMap.TileWidth / spt.contentSize.x;
        spt.position = PMap.TileSize / 2f;

        var node = new PTImageView();
        node.spt = spt;
        node.contentSize = PMap.TileSize;
        node.anchorPoint = new Vector2(0.5f, 0f);
        // Same placement as the ice tile: bottom-centre anchor on the cell's lower edge.
        node.position = Grid.GridCenterToPixels(grid) - new Vector2(0, PMap.TileWidth / 2);
        node.addChild(spt);

        return node;
    }

    public static void PlayDropDownAnime(CCNode toView)
    {
        SimpleAudioEngine.sharedEngine.playEffect("Sounds/dropdown");


        var cloud = new CCSprite("cloud2-01.png");
        cloud.position = toView.position + new Vector2(0, 20f);
        PMain.Shared.map.fxLayer.addChild(cloud);

        var action = UtilsGame.CtAnimate("cloud2-{0:00}.png", 1, 7);
        // CCRemove detaches the cloud once the animation has played, so nothing is left on the
        // effects layer.
        action = CCSequence.Actions(action, new CCRemove());
        cloud.runAction(action);
    }

    /// <summary>
    /// A tile view node that keeps a reference to its sprite, so callers can flip or change it
    /// later.
    /// </summary>
    public class PTImageView : CCNode
    {
        public CCSprite spt;
    }
}
}
