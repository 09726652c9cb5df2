/*
 * Declares one asynchronous read that returns the list of staff groups.
 */
using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.HRM;

public interface IGroupClient
{
   Task<List<DtoForScomsStaffGroup>> GroupsAsync();
   }
