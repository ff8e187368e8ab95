/*
 * Prints an SFC chart by laying its cells out once for the print context and handing each page to
 * a GfxEdPrint built on the adapter's control. The first PrintPage call runs Adjust, which
 * rebuilds all cells, lays them out for printing, expands macros and computes the horizontal and
 * vertical page counts. Later calls reuse that layout.
 */
using System;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.SFCObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.SFCEditor
{
	/// <summary>
	/// Implements a print painter for the SFC Editor.
	/// </summary>
	internal class SFCPrintPainter : IPrintPainterEx
	{
		#region Fields
		SFCGfxAdapter _adapter;
		SFCEditor _editor;
		GfxEdPrint _print;
		#endregion

		#region Ctors
		/// <summary>
		/// Creates a new <see cref="SFCPrintPainter"/>.
		/// </summary>
		/// <param name="adapter">The <see cref="SFCGfxAdapter"/> to use for geometry evaluation.</param>
		/// <param name="editor">The <see cref="SFCEditor"/> for accessing macros.</param>
		public SFCPrintPainter (SFCGfxAdapter adapter, SFCEditor editor)
		{
			if (adapter == null)
				throw new ArgumentNullException ("adapter");

			_adapter = adapter;
			_editor = editor;

			_print = new GfxEdPrint (adapter.Control);
		}
		#endregion

		#region IPrintPainterEx Members

		/// <see cref="IPrintPainterEx.PrintPage"/>
		public bool PrintPage (IPrintContext ctx, out int nConsumedHeight)
		{
			// Runs before printing so the layout exists when the first page is drawn.
			Adjust (ctx);
			bool bShouldContinue = _print.PrintPage (ctx.Graphics, ctx.ThisPageRect, out nConsumedHeight);
			_nPage++;
			return bShouldContinue;
		}

		private void Adjust (IPrintContext ctx)
		{
			if (!_bAdjusted)
			{
				ISFCImplementationObject sfcImpl = _adapter.Implementation;
				SFCCellGenerator generator = new SFCCellGenerator (_adapter, null, null);
				// Cells are cleared before the generator runs, so the printed layout is built from
				// fresh cells.
				_adapter.ClearCells ();

				sfcImpl.Root.Accept (generator);
				// The title cells are taken from the generator before layout because PrintMacros
				// looks up each macro's title by its id.
				LDictionary<long, SFCTextInfoCell> dictMacroTitles = generator.MacroTitles;
				SFCCellLayouter layouter = new SFCCellLayouter (_editor.ProjectHandle, _editor.ObjectGuid, _adapter, ctx, true);

				sfcImpl.Root.Accept (layouter);
				PrintMacros (layouter, dictMacroTitles);
				_print.GetPageCount (ctx.ThisPageRect, ctx.FullPageRect, out _nHorzPages, out _nVertPages);
				// Set only after layout and page counting, so this work runs once per painter.
				_bAdjusted = true;
			}
		}

		/// <summary>
		/// Expands each macro the layouter reports, and recurses while it still reports macros, so
		/// macros nested in expanded ones are expanded too.
		/// </summary>
		private void PrintMacros (SFCCellLayouter sfcLayouter, LDictionary<long, SFCTextInfoCell> macroTitles)
		{
			System.Diagnostics.Debug.Assert (sfcLayouter != null);
			ISFCMacro[] macros = sfcLayouter.Macros;
			if (macros != null)
			{
				System.Diagnostics.Debug.Assert (macroTitles != null);
				foreach (ISFCMacro macro in macros)
				{
					SFCTextInfoCell cell = macroTitles[macro.Id];
					sfcLayouter.ExpandMacro (macro, cell);
					if (sfcLayouter.Macros != null)
						PrintMacros (sfcLayouter, macroTitles);
				}
			}
		}


		private bool _bAdjusted = false;
		private int _nPage;
		private int _nHorzPages;
		private int _nVertPages;
		#endregion
	}
}
