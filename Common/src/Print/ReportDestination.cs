/*
 * Chooses where a report goes: to a browser or a printer.
 */
namespace Common.Print
{
  public enum ReportDestination
  {
    Browser,
    Printer
  }
}
