using System;
using Android.Content;
using Android.Text;
using Android.Text.Style;

using Syroza.Selbevio.Data;

namespace Selbevio.Android.UI
{
	public class FollowedUserUpdateItemView : UpdateItemViewBase
	{	
		public FollowedUserUpdateItemView (Context context, int resource) : base(context, resource)
		{
		}

		/// <summary>
		/// Every "{0}" becomes a link to the owner and every "{1}" a comma-separated list of links
		/// to the people. For example, "{0} follows {1}" with two people gives "Owner follows A,
		/// B".
		/// </summary>
		public void BuildUpdateText(string update_string_template, User owner, User[] people)
		{	
			var people_span = new SpannableStringBuilder();
			var update_string = new SpannableStringBuilder(update_string_template);

			for(int i=0;i<people.Length;i++)
			{
				var span = CreateUserLinkSpan(people[i].Name, people[i].ObjectKey.ToString(), 0, people[i].Name.Length);
				people_span.Append(span);
				
				if(people.Length > 1 && i < people.Length - 1)
				{
					people_span.Append(", ");
				}
			}

			var owner_span = CreateUserLinkSpan (owner.Name, owner.ObjectKey.ToString(), 0, owner.Name.Length);
			
			// The placeholders are replaced one at a time, searching again after each replacement
			// because span lengths shift the positions. Each search starts after the inserted span,
			// so a name that itself contains "{0}" is left as it is.
			int amp_q = update_string.ToString().IndexOf("{0}");
			while(amp_q > -1)
			{
				update_string.Replace(amp_q, amp_q + 3, owner_span);
				amp_q = update_string.ToString().IndexOf("{0}", amp_q + owner.Name.Length);
			}
			
			amp_q = update_string.ToString().IndexOf("{1}");
			while(amp_q > -1)
			{
				update_string.Replace(amp_q, amp_q + 3, people_span);
				amp_q = update_string.ToString().IndexOf("{1}", amp_q + people_span.ToString().Length);
			}
			SetUpdateSpannable (update_string);
		}
	}
}
