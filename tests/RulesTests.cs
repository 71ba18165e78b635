/*
 * Checks the plug-in's rules without its screens: how Number strips, formats and matches phone
 * numbers, in what order a contact lists and steps through its numbers, and how CallHistories
 * splits the seeded call log into missed, outgoing and incoming lists and takes in a line appended
 * later.
 */
using System.IO;
using JalbeVan;
using NUnit.Framework;
using TellyPlugin;

namespace Tests
{
	// The rules the jobs rest on: phone numbers, a contact's numbers, the call history's lists
	public class RulesTests
	{
		[Test]
		public void Number_StripsFormatsAndComparesPhoneNumbers()
		{
			Assert.AreEqual("4255550101", Number.StripPhoneNumber("(425) 555-0101"));
			// Eleven digits keep the leading 1.
			Assert.AreEqual("14255550101", Number.StripPhoneNumber("+1 425 555 0101"));
			Assert.AreEqual("4255550101", Number.StripPhoneNumber("+1 425 555 0101 22"));		// past 11 digits the country code goes
			// Ten digits in any punctuation format as area code, prefix and line; seven digits
			// drop the area code, and a leading *67 stays in front.
			Assert.AreEqual("(425) 555-0101", Number.FormatPhoneNumber("425.555.0101"));
			Assert.AreEqual("1 (425) 555-0101", Number.FormatPhoneNumber("14255550101"));
			Assert.AreEqual("555-0101", Number.FormatPhoneNumber("5550101"));
			Assert.AreEqual("*67 555-0101", Number.FormatPhoneNumber("*675550101"));
			Assert.AreEqual("Unknown", Number.FormatPhoneNumber(null));
			// Matching ignores punctuation and the leading 1, but one changed digit makes it fail.
			Assert.IsTrue(new Number("425-555-0101", NumberType.WorkPhone).IsSameNumber("1 (425) 555-0101"));
			Assert.IsFalse(new Number("425-555-0101", NumberType.WorkPhone).IsSameNumber("425-555-0102"));
		}

		[Test]
		public void Contact_ListsItsNumbersCarCellHomeRadioWorkInThatOrder()
		{
			Device.Fresh();
			using (DeviceForm form = new DeviceForm())
			{
				PelrorenPagesEngine engine = Device.Engine(form, false);
				int percent = 0;
				Contacts contacts = new Contacts(ref percent, engine.PelrorenPagesManager);
				Contact ann = (Contact)contacts.Everything[0], gil = (Contact)contacts.Everything[5];
				// Both contacts list cell then home first; the sixth contact has a radio number in
				// the place where the first contact's work number goes.
				Assert.AreEqual(new string[] { "Cell", "Home", "Work" },
					new string[] { ann.Number(0, NumberFormats.Type), ann.Number(1, NumberFormats.Type), ann.Number(2, NumberFormats.Type) });
				Assert.AreEqual(new string[] { "Cell", "Home", "Radio" },
					new string[] { gil.Number(0, NumberFormats.Type), gil.Number(1, NumberFormats.Type), gil.Number(2, NumberFormats.Type) });
				Assert.AreEqual("Ann", ann.FirstName);
				Assert.AreEqual("Adams", ann.LastName);
				ann.PrevNumber();
				Assert.AreEqual(NumberType.WorkPhone, ann.CurrentNumberType);		// stepping wraps around
				engine.Dispose();
			}
		}

		[Test]
		public void CallHistories_GroupTheCallLogByTypeAndTakeInANewCall()
		{
			Device.Fresh();
			CallHistories histories = new CallHistories();
			Assert.AreEqual("Missed Calls", histories.CallHistoryListFromIndex(0).Name);
			Assert.AreEqual(1, histories.CallHistoryListFromIndex(0).Data.Count);
			// The four seeded entries split into one missed, two outgoing and one incoming.
			Assert.AreEqual(2, histories.CallHistoryListFromIndex(1).Data.Count);		// outgoing
			Assert.AreEqual(1, histories.CallHistoryListFromIndex(2).Data.Count);		// incoming
			CallHistoryEntry unknown = histories.CallHistoryListFromIndex(1).Entry(1);
			Assert.AreEqual("Unknown", unknown.Name);		// a number no contact has
			StringAssert.Contains("\0", unknown.Time);		// time and date, shown in turn
			Assert.IsTrue(histories.CallHistoryTimeMode.ShowTime);

			// AddNewCallEntry reads the line appended to the device's call log, and the new entry
			// lands last in the incoming list.
			File.AppendAllText(Path.Combine(Device.Folder, "calllog.txt"), "incoming\t134090500000000000\t134090501000000000\t425-555-0141\tEvans, Eve\n");
			histories.AddNewCallEntry();
			Assert.AreEqual(2, histories.CallHistoryListFromIndex(2).Data.Count);
			Assert.AreEqual("Evans, Eve", histories.CallHistoryListFromIndex(2).Entry(1).Name);
		}
	}
}
