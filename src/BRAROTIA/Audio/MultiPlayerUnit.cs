/*
 * Contract that returns the Player held at a given index.
 */
namespace BRAROTIA.Audio
{
    public interface MultiPlayerUnit
    {
        Player GetPlayer(int index);
    }
}
