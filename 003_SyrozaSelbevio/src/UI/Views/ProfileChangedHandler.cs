/*
 * Passes the edited profile fields, gender included, in one call.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
    using Syroza.Selbevio.Data;

    public delegate void ProfileChangedHandler(String firstName, String lastName, String username, String location, Gender gender);
}
