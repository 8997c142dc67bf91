/*
 * Three ticket view modes: Default, Notes and Validity.
 */
namespace BelleVex.SA.ViewModels
{
    public enum TicketViewMode
    {
        Default,
        Notes,
        Validity
    }
}
