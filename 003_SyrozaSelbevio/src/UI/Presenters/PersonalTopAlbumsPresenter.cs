/*
 * Overrides the inherited top-albums load so the view lists albums from the web service's
 * heavy-rotation call for the current session user.
 */
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Views;
using ObjectList = Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.ObjectModel>;

namespace Syroza.Selbevio.UI.Presenters {
  public class PersonalTopAlbumsPresenter : TopAlbumsPresenter {

    public PersonalTopAlbumsPresenter(ITopAlbumsView view, int count = 10) : base(view, count) {
    }

    protected override ObjectList Load(
      SelbevioResultCallback<ObjectList> callback,
      int index = 0,
      bool useCache = false
    ) {
      // Hands the caller's callback, the index and this presenter's count straight to the web
      // service and returns whatever list it gives back.
      return SelbevioServices.WebService.GetHeavyRotation(
        callback,
        Session.CurrentUser.ObjectKey,
        GetHeavyRotation_Type.Albums,
        null,
        null,
        index,
        count,
        string.Empty,
        true
      );
    }
  }
}
