/*
 * A slider with a Tapped event that passes a double; RaiseTapEvent fires the event.
 */
using System;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    public class CustomSlider : Slider
    {
        public event EventHandler<double> Tapped;

        public void RaiseTapEvent(double value)
        {
            Tapped?.Invoke(this, value);
        }
    }
}
