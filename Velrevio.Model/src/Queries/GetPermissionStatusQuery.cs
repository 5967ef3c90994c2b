/*
 * Reads a single boolean permission flag. Only a DataServiceContext contacts the server, through
 * the GetPermissionStatus service operation; any other context type answers false without a query.
 */
using Velrevio.Common.Utils;
using Velrevio.Model.Data;
using System;
using System.Data.Services.Client;
using System.Linq;

namespace Velrevio.Model.Queries
{
    public class GetPermissionStatusQuery
    {
        public bool GetPermissionStatus(IObjectContext context)
        {
            if (context is DataServiceContext)
            {
                bool permissionStatus = false;
                try
                {
                    // FirstOrDefault yields false on an empty response; any exception is logged
                    // and false is returned, so callers never see the failure.
                    permissionStatus =
                        (context as DataServiceContext).CreateQuery<Boolean>("GetPermissionStatus")
                                                        .Execute().FirstOrDefault();
                }
                catch (Exception ex)
                {
                    ClientExceptionLogger.LogError(ex);
                }
                return permissionStatus;
            }
            else
            {
                return false;
            }
        }      
    }
}
