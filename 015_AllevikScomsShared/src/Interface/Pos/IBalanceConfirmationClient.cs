/*
 * Declares an async contract that takes one balance confirmation request either to read a
 * confirmation DTO or to send it, getting a Response back.
 */
using System.Threading.Tasks;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.ScomsInventory;

namespace Allevik.Scoms.Shared.Interface.Pos
{
    public interface IBalanceConfirmationClient
    {
        Task<DtoForBalanceConfirmation> GetBalanceConfirmationAsync(BalanceConfirmationRequest balanceConfirmationRequest);
        Task<Response> SendBalanceConfirmationAsync(BalanceConfirmationRequest balanceConfirmationRequest);
    }
}
