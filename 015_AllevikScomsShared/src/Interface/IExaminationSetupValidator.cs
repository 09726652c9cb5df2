/*
 * Asks whether entry is disabled for one year, class and exam type.
 */
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Interface
{
    public interface IExaminationSetupValidator
    {
        Task<bool> IsEntryDisableAsync(short yearId, short classId, short examTypeId);
    }
}
