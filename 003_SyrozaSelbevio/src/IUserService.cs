/*
 * Contract that gives the current user and updates one or several user preferences by key.
 */
using System.Collections.Generic;

namespace Syroza.Selbevio
{
    using Syroza.Selbevio.Data;

    public interface IUserService
    {
        User CurrentUser{ get; }
        void UpdateUserPref(string key, object value);
        void UpdateUserPrefs(IDictionary<string, object> keyValues);
    }
}
