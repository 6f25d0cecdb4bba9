/*
 * The three zones the overlay can sort the player into around the target.
 */
namespace HSPosition;

public enum Positional
{
    Front,
    Flank,
    Rear
}
