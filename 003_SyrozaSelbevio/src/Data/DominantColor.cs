/*
 * Holds an ARGB color read from or converted to a JSON object with the keys a, r, g and b. One
 * exact input tuple is swapped for a fixed replacement color.
 */
using Hyena.Json;

namespace Syroza.Selbevio.Data
{
	public class DominantColor
	{
		const int DefaultR = 34;

		const int DefaultG = 34;

		const int DefaultB = 34;

		const int DefaultA = 0xff;
		
		public DominantColor (int a, int r, int g, int b)
		{
			A = a;
			R = r;
			G = g;
			B = b;
		}
		
		public DominantColor (JsonObject json)
		{
			int a, r, g, b;
			// If json is null or any of the four keys is missing, the constructor returns early
			// and all channels stay 0.
			if (json == null || !json.TryGetValue ("a", out a) || !json.TryGetValue ("r", out r) || !json.TryGetValue ("g", out g) || !json.TryGetValue ("b", out b)) {
				return;
			}

			// An input equal to the tuple tested by IsDefaultColor is stored as the
			// SetDefaultColor values instead of as given.
			if (IsDefaultColor (a, r, g, b)) {
				SetDefaultColor ();
			} else {
				A = a;
				R = r;
				G = g;
				B = b;
			}
		}
		
		public int A { get; private set; }

		public int R { get; private set; }
		
		public int G { get; private set; }

		public int B { get; private set; }
		
		public static implicit operator JsonObject (DominantColor dominantColor)
		{
			return new JsonObject {
				{ "a", dominantColor.A },
				{ "r", dominantColor.R }, 
				{ "g", dominantColor.G },
				{ "b", dominantColor.B },
			};
		}
		
		private bool IsDefaultColor (int a, int r, int g, int b)
		{
			return a == 0xA6 && r == 0x33 && g == 0x33 && b == 0x33;
		}
		
		private void SetDefaultColor ()
		{
			A = 0xff;
			R = 0x22;
			G = 0x22;
			B = 0x22;
		}
	}
}
