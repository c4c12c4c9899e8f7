/*
 * Steps of bug reporting: idle, creating a report, showing the form, then submitting it.
 */
using UnityEngine;

public enum BugReportingState
{
    Idle,
    CreatingBugReport,
    ShowingForm,
    SubmittingForm
}
