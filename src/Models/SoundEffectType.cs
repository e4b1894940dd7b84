/*
 * Names the sounds that gameplay code passes to Media.PlaySoundEffect.
 */
namespace FarseerPhysics.HelloWorld.Models
{
    public enum SoundEffectType
    {
        Coin,
        Chest,
        FireCanon,
        CanonHit,
        DestroyObject,
        LevelWin,
        GameWin,
        GameOver
    }
}
