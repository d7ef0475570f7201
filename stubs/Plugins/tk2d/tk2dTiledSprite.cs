// Stand-in for tk2d's tk2dTiledSprite: a plain sprite (state in tk2dBaseSprite); nothing is drawn.
public class tk2dTiledSprite : tk2dBaseSprite
{
}
