/*
 * Plain holder pairing a ShareType with two label strings and a Loading flag.
 */
namespace Syroza.Selbevio.UI.Presenters {
    public class LabeledShareType {
        public ShareType Type;
        public string Label;
        public string HeaderLabel;
        public bool Loading;
    }
}
