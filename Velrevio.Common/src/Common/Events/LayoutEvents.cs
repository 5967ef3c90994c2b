/*
 * Declares Prism events for layout and display settings. Each one passes a bare bool to
 * subscribers through the shared event aggregator.
 */
using System;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common.Utils;

namespace Velrevio.Common.Events
{
    public class ShowOnlyMyTasksSettingChanged : CompositePresentationEvent<bool>
    {
    }

    public class HideEmptyRowsSettingChanged : CompositePresentationEvent<bool> { }

    public class PinFirstSectionSettingChanged : CompositePresentationEvent<bool> { }

    public class ShowCategoryColorsChanged : CompositePresentationEvent<bool> { }

    public class FullCategoryPathSettingChanged : CompositePresentationEvent<bool> { }

    /// <summary>
    /// Unlike its neighbours, it carries a Guid rather than a bool.
    /// </summary>
    public class LaneMemberLimitChanged : CompositePresentationEvent<Guid> { }

    public class ToggleBoardModeEvent : CompositePresentationEvent<bool> { }
}
