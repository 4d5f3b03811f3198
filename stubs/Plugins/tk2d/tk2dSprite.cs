// Stand-in for 2D Toolkit: tk2dSprite (a plain sprite: the sprite definition's quad).
public class tk2dSprite : tk2dBaseSprite
{
}
