/*
 * Visual state manager for HorizontalToggleSwitch that replaces the caller's useTransitions with
 * the switch's UseTransitions; for any other control, or a missing group or state, it returns
 * false and changes nothing.
 */
using System.Windows;

namespace Velvivel.Renteria.UI.Controls
{
    public class HorizontalToggleVSM : VisualStateManager
    {
        protected override bool GoToStateCore(FrameworkElement control, FrameworkElement stateGroupsRoot, string stateName, VisualStateGroup group, VisualState state, bool useTransitions)
        {
            HorizontalToggleSwitch switchControl = control as HorizontalToggleSwitch;
            return (switchControl != null && group != null && state != null && base.GoToStateCore(control, stateGroupsRoot, stateName, group, state, switchControl.UseTransitions));
        }
    }
}
