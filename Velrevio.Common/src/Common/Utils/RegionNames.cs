/*
 * Central string names for UI regions, so code that places views and code that declares regions
 * refer to the same keys. The values are fixed at type initialization, and changing one changes
 * which region every user of that field targets, so both sides must agree.
 */
namespace Velrevio.Common.Utils
{
    public static class RegionNames
    {
        public static readonly string DIALOG_LAYER = "TopLayerRegion";
        public static readonly string RIGHT_MENU_CONTENT = "RightSideContentRegion";
        public static readonly string MAIN_BANNER_REGION = "MainBannerRegion";
        public static readonly string LEADTIME_REGION = "LeadtimeRegion";
        public static readonly string CYCLETIME_REGION = "CycleTimeRegion";
        /// <summary>
        /// The field name and its value differ; callers get the value StatisticsRegion.
        /// </summary>
        public static readonly string REPORTS_REGION = "StatisticsRegion";
        /// <summary>
        /// Unlike the other names, this value starts with a lowercase letter.
        /// </summary>
        public static readonly string LOADER_REGION = "statisticsLoaderRegion";
        public static readonly string CHART_REGION = "ChartRegion";
        public static readonly string WORKFLOW_REGION = "WorkflowReport";
        public static readonly string DASHBOARD = "Dashboard";
        public static readonly string LEAD_CYCLE_GRID = "LeadCycleGrid";
        public static readonly string BURNDOWN_REGION = "Burndowns";
        public static readonly string CFD_REGION = "CFDRegion";
        public static readonly string TIME_REPORTS = "TimeReports";
        public static readonly string LEADTIMEHISTOGRAM_REGION = "LeadtimeHistogramRegion";
        public static readonly string CYCLETIMEHISTOGRAM_REGION = "CycleTimeHistogramRegion";
        public static readonly string REPORTS_PRINTVIEW_PLACEHOLDER_REGION = "PrintViewPlaceholderRegion";
        public static readonly string TASK_TOTALS_REGION = "TaskTotalsRegion";
    }
}
