/*
 * Declares an empty class with no fields or methods.
 */
namespace SydaVio
{
    class ComboBoxItem
    {
    }
}
