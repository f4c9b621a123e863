/*
 * Builds an activity log entry from an object, action, object id and patient id and hands it to
 * the user service to save, without ever passing errors to the caller.
 */
using SelleLio.Infrastructure.Enums;
using SelleLio.Models;
using SelleLio.Services;
using System;
using System.Threading.Tasks;

namespace SelleLio.Helpers
{
    public class ActivityLogger : IActivityLogger
    {
        private IUserService _userService;
        public ActivityLogger(IUserService userService)
        {
            _userService = userService;
        }

        public async Task LogActivity(DrataLorObjectName objectName, DrataLorObjectAction objectAction, int objectId, int patientId, string content = "")
        {
            try
            {
                var activity = new ActivityLogModel();

                // Enum names are stored as text, so renaming an enum member changes what gets
                // logged.
                activity.ObjectName = objectName.ToString();
                activity.Action = objectAction.ToString();
                activity.ObjectId = objectId;
                activity.PatientId = patientId;
                activity.Content = content;

                // Any failure while saving is swallowed, so callers cannot tell whether the entry
                // was stored.
                await _userService.SaveActivityLog(activity);
            }
            catch (Exception)
            {
            }
        }


    }
}
