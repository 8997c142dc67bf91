/*
 * Message names, each constant equal to its own identifier.
 */
namespace BelleVex.SA.ViewModels.Base
{
    public class MessageKeys
    {
        public const string AddContact = nameof(AddContact);

        public const string AddPosition = nameof(AddPosition);
    }
}
