/*
 * Concrete icon button whose label comes from the resource Button_Clo and whose only shape is one
 * vector path, colored through the base class's ColorCurrent binding.
 */
namespace lantetra.uc.button
{
    class ButtonClo : ButtonExeliqo
    {
        public ButtonClo()
        {
            TextBlock_ButtonName.Text = lantetra.Properties.Resources.Button_Clo;

            addPath("F1 M 21.129,910.904 C 25.129,906.617 33.051,903.029 41.769,901.521 C 44.385,901.068 48.129,900.803 50.129,900.754 L 50.129,899.361 C 48.129,899.371 44.326,899.463 41.491,899.953 C 32.819,901.455 25.394,904.571 21.229,908.289 C 21.229,908.289 21.251,897.477 21.244,897.477 L 18.279,897.477 C 18.273,897.477 18.354,922.477 18.354,922.477 L 50.129,922.477 L 50.129,919.355 L 21.129,919.350 L 21.129,910.904 Z");

        }
    }
}
