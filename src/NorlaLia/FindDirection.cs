/*
 * Direction values, Up or Down, for a find operation.
 */
namespace NorlaLia
{
    public enum FindDirection
    {
        Up,
        Down,
    }
}
