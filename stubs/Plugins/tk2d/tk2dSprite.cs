// Stand-in for tk2d's tk2dSprite: a plain sprite (state in tk2dBaseSprite); nothing is drawn.
public class tk2dSprite : tk2dBaseSprite
{
}
