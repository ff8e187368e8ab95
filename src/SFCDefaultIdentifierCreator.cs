/*
 * Finds the next free default identifier number for one kind of element (macro, branch, step or
 * transition) by scanning existing names. The visitor walks segments, branches and macros into
 * their children, and hands each relevant name to Process. Process raises the stored number past
 * any name made of the prefix and digits, ignoring case. DefaultIdentifier then joins the prefix,
 * that number and Suffix. Suffix should be set before the walk, because Process only cuts a name
 * at '_' when a suffix is set.
 */
using System;
using System.Globalization;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	internal class SFCDefaultIdentifierCreator : ISFCElementVisitor
	{
		private int _iIdentifierNumber;
		private string _stPrefixOrg;
		private string _stPrefix; // must be upper case
		private string _stSuffix = string.Empty;
		private DefaultIdentifierType _dit;

		public SFCDefaultIdentifierCreator(DefaultIdentifierType dit)
		{
			_iIdentifierNumber = 0;
			_dit = dit;
			switch (_dit)
			{
				case DefaultIdentifierType.Macro:
					_stPrefixOrg = "Macro";
					break;
				case DefaultIdentifierType.Branch:
					_stPrefixOrg = "Branch";
					break;
				case DefaultIdentifierType.Step:
					_stPrefixOrg = "Step";
					break;
				case DefaultIdentifierType.Transition:					
					_stPrefixOrg = "Trans";
					break;
			}
			// The upper-case prefix is compared against names that Process also upper-cases, so
			// "step3" and "STEP3" both count.
			_stPrefix = _stPrefixOrg.ToUpperInvariant();
		}

		public string DefaultIdentifier
		{
			get
			{
				return BuildDefaultIdentifier(_iIdentifierNumber);
			}
		}

		public string Prefix
		{
			get
			{
				return _stPrefixOrg;
			}
		}

		public string Suffix
		{
			get
			{
				return _stSuffix;
			}
			set
			{
				_stSuffix = value;
			}
		}

		public int DefaultIdentifierNumber
		{
			get
			{
				return _iIdentifierNumber;
			}
		}

		/// <summary>
		/// Example: prefix "Step", number 7 and suffix "_A" give "Step7_A"; the "d" format writes
		/// plain decimal digits with no padding.
		/// </summary>
		public string BuildDefaultIdentifier(int iNumber)
		{
			return string.Format("{0}{1}{2}",
				_stPrefixOrg,
				iNumber.ToString("d"),
				_stSuffix);
		}

		/// <summary>
		/// Example with a suffix set: " step12_x " becomes "STEP12_X", then the remainder "12_X",
		/// cut to "12", so the number becomes 13 if it was 12 or less. With no suffix set, "12_X"
		/// fails the digit check and is ignored.
		/// </summary>
		private void Process(string stElement)
		{
			stElement = stElement.Trim().ToUpperInvariant();
			if (stElement.StartsWith(_stPrefix) &&
				stElement.Length > _stPrefix.Length)
			{
				string stSuffix = stElement.Substring(_stPrefix.Length);
				// cut off the suffix
				if (!string.IsNullOrEmpty(_stSuffix))
				{
					int i = stSuffix.IndexOf('_');
					// Requiring i > 0 leaves a remainder that starts with '_' uncut, so it then
					// fails the digit check.
					if ((i > 0) && (i < stSuffix.Length))
						stSuffix = stSuffix.Substring(0, i);
				}

				// make sure the whole string only contains numbers
				int j = 0;
				for (j = 0; j < stSuffix.Length; j++)
				{
					if (!char.IsDigit(stSuffix[j]))
						break;
				}
				// the examined name is..
				if (j >= stSuffix.Length)
				{
					
					// Only digits get here, but a run of digits too long for an int, or of
					// non-ASCII digits, is no number of ours and is skipped.
					int iNumber;
					// ...one of the numbered
					if (int.TryParse(stSuffix, NumberStyles.None, CultureInfo.InvariantCulture, out iNumber) && iNumber >= _iIdentifierNumber)
						_iIdentifierNumber = iNumber + 1;
				}
			}
		}

		public void VisitSegment(ISFCSegment sfcsegment)
		{
			for (int i = 0; i < sfcsegment.ElementCount; i++)
				sfcsegment.GetElement(i).Accept(this);
		}

		public void VisitBranch(ISFCBranch sfcbranch)
		{
			// Step, macro and branch names are all checked for any of these three kinds, so a
			// branch named "Step4" also moves the step number to 5.
			if (_dit == DefaultIdentifierType.Step ||
				_dit == DefaultIdentifierType.Macro ||
				_dit == DefaultIdentifierType.Branch)
				Process(sfcbranch.Name.Value.Value);

			for (int i = 0; i < sfcbranch.SegmentCount; i++)
				sfcbranch.GetSegment(i).Accept(this);
		}

		public void VisitTransition(ISFCTransition sfctrans)
		{
			if (_dit == DefaultIdentifierType.Transition)
				Process(sfctrans.Name.Value.Value);			
		}

		public void VisitJump(ISFCJump sfcjump)
		{
		}

		public void VisitStep(ISFCStep sfcstep)
		{
			if (_dit == DefaultIdentifierType.Step ||
				_dit == DefaultIdentifierType.Macro ||
				_dit == DefaultIdentifierType.Branch)
				Process(sfcstep.Name.Value.Value);			
		}

		public void VisitActionAssociation(ISFCActionAssociation sfcaa)
		{
		}

		public void VisitMacro(ISFCMacro sfcmacro)
		{
			if (_dit == DefaultIdentifierType.Step ||
				_dit == DefaultIdentifierType.Macro ||
				_dit == DefaultIdentifierType.Branch)
				Process(sfcmacro.Name.Value.Value);
			sfcmacro.GetSegment().Accept(this);
		}	
	}
}
