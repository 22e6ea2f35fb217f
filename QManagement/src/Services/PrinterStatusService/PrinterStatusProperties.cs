/*
 * Snapshot of one printer status read; every flag starts false and setters are internal to this
 * assembly.
 */
namespace QManagement.Services.PrinterStatusService;

public class PrinterStatusProperties
{
    internal bool IsFound { get; set; }

    internal bool IsLowOnPaper { get; set; }

    internal bool IsOutOfPaper { get; set; }

    internal bool IsOverheat { get; set; }

    internal bool IsPaperJamed { get; set; }

    internal bool IsUncovered { get; set; }
}
