/*
 * Maps true to 1 and false to 0, or the reverse when the binding parameter is false.
 */
namespace VisualLibrary.Converters
{
    public class BoolToDoubleConverter : BoolToBaseConverter<double>
    {
        protected override void SetValue()
        {
            False = 0;
            True = 1;
        }
        protected override void InvertValue()
        {
            False = 1;
            True = 0;
        }
    }
}
