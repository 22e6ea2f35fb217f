/*
 * Carries a printer status as six read-only flags: whether the printer is found, and whether it is
 * low on paper, out of paper, overheated, jammed or uncovered. Only code in this assembly can
 * create one, and the parameterless constructor leaves every flag false.
 */
using System;

namespace QManagement.Services.PrinterStatusService;

public class PrinterStatusEventArgs : EventArgs
{
    internal PrinterStatusEventArgs()
    {
    }
    internal PrinterStatusEventArgs(bool isFound, bool lowOnPaper, bool outOfPaper, bool overheat, bool paperJammed, bool uncovered)
    {
        this.IsFound = isFound;
        this.IsLowOnPaper = lowOnPaper;
        this.IsOutOfPaper = outOfPaper;
        this.IsOverheat = overheat;
        this.IsPaperJamed = paperJammed;
        this.IsUncovered = uncovered;
    }

    internal bool IsFound { get; private set; }
    internal bool IsLowOnPaper { get; private set; }
    internal bool IsOutOfPaper { get; private set; }
    internal bool IsOverheat { get; private set; }
    internal bool IsPaperJamed { get; private set; }
    internal bool IsUncovered { get; private set; }    
}
