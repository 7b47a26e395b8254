/*
 * Declares an empty public input settings class with no members, state or behavior.
 */
namespace Tobii.QuavaRia.Server.Input
{
    public class InputSettings
    {
    }
}
