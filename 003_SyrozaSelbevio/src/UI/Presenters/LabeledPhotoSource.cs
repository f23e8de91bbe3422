/*
 * Holds a photo source type together with a display label and a service string as three public
 * fields, with no behavior of its own.
 */
using System;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
    public class LabeledPhotoSource
    {
        public PhotoSourceTypes Type;
        public string Label;
        public string Service;
    }
}
