using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.Controls.Rendering;
using NationalInstruments.DataInfrastructure;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NationalInstruments.SoftFrontPanel.Controls
{
	/// <summary>
	/// Defines a border for rendering bus data
	/// </summary>
	public sealed class SoftwareBusRenderer : CompressedDigitalWaveformRenderer
	{
		private const int AngleWidthInPixels = 4;
		private const int MinimumTextRenderWidthInPixels = 12;
		private const string EndOfDecode = "End";

		private string[] busData;
		private double[] busTiming;

		/// <inheritdoc/>
		protected override void RenderGraphCore(DigitalPlotRenderArgs renderArgs)
		{
			// Only group rendering draws decoded packets; any other render uses the base digital
			// waveform drawing.
			if (!renderArgs.RenderGroup)
			{
				base.RenderGraphCore(renderArgs);
				return;
			}

			var plotWidth = ((IQueryableGraph)renderArgs.DigitalPlot.GraphParent).GetPlotAreaSize(false).Width;
			// Times are fractions of the plot width, so pixel sizes are divided by it; for example
			// 4 px on an 800 px plot is 0.005.
			var angleWidth = AngleWidthInPixels / plotWidth;

			BuildDecodedDataArrays(NamedValueTrait.GetNamedTraits(renderArgs.DigitalData.Traits, "Decoded").ToArray(), renderArgs.RelativeData[0], angleWidth);

			var verticalPositions = GenerateVerticalPositionsTable(renderArgs.DigitalPlot);
			if (verticalPositions[DigitalState.ForceUp] < 0 || verticalPositions[DigitalState.ForceDown] > 1)
			{
				//signal must be completely out of the Y Axis. We're out of luck
				return;
			}

			// This assumes at least one timing entry; BuildDecodedDataArrays always writes the
			// last packet's end time as the last one.
			var startTime = busTiming[0];
			var textLocation = new Point(0, verticalPositions[DigitalState.ForceOff]);
			var textRenderAreaSize = new Size(0, 1); // Render area width and height must be >= 0

			var formatter = new GeneralValueFormatter();
			formatter.FontFamily = new FontFamily("Arial");

			var textPresenterArgs = new ValuePresenterArgs(renderArgs, System.Globalization.CultureInfo.CurrentCulture, Stroke, MinimumTextRenderWidthInPixels);

			var minimumTextRenderWidth = MinimumTextRenderWidthInPixels / plotWidth;

			double middleVLevel = verticalPositions[DigitalState.ForceOff];
			double upperVLevel = verticalPositions[DigitalState.ForceUp];
			double lowerVLevel = verticalPositions[DigitalState.ForceDown];

			// A half-pixel shift keeps the text on pixel centres.
			var textTranslate = new Vector(0.5 / plotWidth, 0);


			// Element i spans busTiming[i] to busTiming[i + 1], so there is one fewer element than
			// timing entries.
			for (var i = 0; i < busTiming.Length - 1; i++)
			{
				var endTime = busTiming[i + 1];

				if (!IsLineVisible(startTime, endTime))
				{
					// Element completely off screen, skip it.
					startTime = endTime;
					continue;
				}

				var dataSegment = busData[i];

				// "X" marks indeterminate data, drawn as a filled area; an empty value is an idle
				// bus drawn as a single middle line.
				if (dataSegment == "X")
				{
					AddIndeterminateData(startTime, endTime, angleWidth, middleVLevel, upperVLevel, lowerVLevel, i);
				}
				else if (dataSegment == string.Empty)
				{
					AddHorizontalLine(startTime, endTime, verticalPositions[DigitalState.ForceOff]);
				}
				else
				{
					AddDataPacketOutline(startTime, endTime, angleWidth, middleVLevel, upperVLevel, lowerVLevel, i);

					var currentElementLength = endTime - startTime;
					// Text is drawn only when the packet is at least 12 px wide.
					if (currentElementLength >= minimumTextRenderWidth)
					{
						textLocation.X = (endTime + startTime) / 2;
						// Flooring to whole pixels keeps the text position stable; for example
						// 0.5031 on an 800 px plot becomes 402/800 = 0.5025.
						textLocation.X = Math.Floor(textLocation.X * plotWidth) / plotWidth; // Locate on pixel grid for crisp lines

						// The text fits between the two angled ends; for example a 0.1 wide packet
						// with 0.005 angles leaves 0.09.
						textRenderAreaSize.Width = endTime - startTime - 2 * angleWidth; // left and right angle width
						var textRenderAreaSizeAsPixels = Math.Floor(textRenderAreaSize.Width * plotWidth);
						// For example 71 px is raised to 72, so the centred text keeps whole-pixel
						// halves.
						if (textRenderAreaSizeAsPixels % 2 != 0) // Make sure this value is even so it will translate smoothly.
						{
							textRenderAreaSizeAsPixels++;
						}

						textRenderAreaSize.Width = textRenderAreaSizeAsPixels / plotWidth;

						renderArgs.RenderTarget.DrawValue(formatter, textPresenterArgs, dataSegment, textLocation, PointAlignment.MiddleCenter, textTranslate, textRenderAreaSize);
					}
				}

				startTime = endTime;
			}

			// Lines and areas are gathered during the loop and drawn only once it is done.
			DrawLines(renderArgs.RenderTarget, 2);
			DrawArea(renderArgs.RenderTarget, 6);
		}

		private void BuildDecodedDataArrays(NamedValueTrait[] traits, Buffer<double> timing, double angleWidth)
		{
			// The visible range is widened by one angle width on each side, so angles just past an
			// edge are still drawn.
			var leftEdge = -angleWidth;
			var rightEdge = 1 + angleWidth;

			// This finds the first trait starting at or after the left edge; the trait before it
			// starts offscreen but runs into view, so it is kept.
			var firstOnscreenTrait = traits.FirstOrDefault(trait => timing[trait.Scope.StartIndex.Value] >= leftEdge);

			var firstIndex = 0;
			if (firstOnscreenTrait != null)
			{
				firstIndex = traits.IndexOf(firstOnscreenTrait) - 1; // Bus doesn't end at the same time it starts. 
				firstIndex = Math.Max(firstIndex, 0); // edge case, last access is already offscreen.
			}

			var firstOffscreenTraitAfter = traits.FirstOrDefault(trait => timing[trait.Scope.StartIndex.Value] > rightEdge);

			var lastIndex = traits.Length;
			if (firstOffscreenTraitAfter != null)
			{
				lastIndex = traits.IndexOf(firstOffscreenTraitAfter);
			}

			var numTraits = lastIndex - firstIndex;
			var lastEndTime = timing[timing.Size - 1];
			// When the last kept trait is the end marker it has no packet of its own and only
			// closes the previous one, at the marker's time.
			if (traits.Length > 0 && lastIndex > 0 && traits[lastIndex - 1].Value.ToString() == EndOfDecode)
			{
				--numTraits; // Ignore the trait after the last one because it just ends the last packet.
				lastEndTime = timing[traits[lastIndex - 1].Scope.StartIndex.Value];
			}

			busData = new string[numTraits];
			// One more timing entry than data entries, because each packet needs both a start and
			// an end time.
			busTiming = new double[numTraits + 1];

			for (var i = 0; i < numTraits; i++)
			{
				var traitIndex = i + firstIndex;
				var trait = traits[traitIndex];
				var value = trait.Value.ToString();
				var timeIndex = trait.Scope.StartIndex.Value;
				busData[i] = value;
				busTiming[i] = timing[timeIndex];
			}

			// Without an end marker the last packet extends to the last sample.
			busTiming[numTraits] = lastEndTime;

			CoerceTimingToVisibleRange(angleWidth);
		}

		private void CoerceTimingToVisibleRange(double angleWidth)
		{
			// Out of the window, but we get data squares that look cut off instead of drawing their angle.
			var leftEdge = -angleWidth;
			var rightEdge = 1 + angleWidth;

			// Only the outer ends are clamped, and only when they cross the widened edge, so the
			// angles still sit at the plot border.
			if (busTiming.Length > 2)
			{
				// The first off-screen trait is actually off-screen.
				if (busTiming[0] < leftEdge && busTiming[1] > leftEdge)
				{
					busTiming[0] = leftEdge;
				}

				if (busTiming[busTiming.Length - 1] > rightEdge && busTiming[busTiming.Length - 2] < rightEdge)
				{
					busTiming[busTiming.Length - 1] = rightEdge;
				}
			}
			else if (busTiming.Length == 2)
			{
				// One very wide element.
				busTiming[0] = Math.Min(Math.Max(leftEdge, busTiming[0]), rightEdge);
				// With one element both ends are clamped into the widened range.
				busTiming[1] = Math.Min(Math.Max(leftEdge, busTiming[1]), rightEdge);
			}
		}

		private void AddDataPacketOutline(double startTime, double endTime, double angleWidth, double forceOff, double forceUp, double forceDown, int currentIndex)
		{
			// busTiming.Length - 2 is the index of the last element, so index 0 together with it
			// means a single element.
			if (currentIndex == 0 && currentIndex == busTiming.Length - 2)
			{
				// Only data element.
				AddDataPacketOutlineForSignalElementOnScreen(startTime, endTime, forceUp, forceDown);
			}
			else if (currentIndex == 0)
			{
				// First element (no xString at the beginning)
				AddDataPacketOutlineForElementAtBeginning(startTime, endTime, angleWidth, forceOff, forceUp, forceDown);
			}
			else if (currentIndex == busTiming.Length - 2)
			{
				// Last element (no xString at the end)
				AddDataPacketOutlineForElementAtEnd(startTime, endTime, angleWidth, forceOff, forceUp, forceDown);
			}
			else
			{
				// Somewhere in the middle.
				AddDataPacketOutlineForCompleteElement(startTime, endTime, angleWidth, forceOff, forceUp, forceDown);
			}
		}

		private void AddDataPacketOutlineForCompleteElement(double startTime, double endTime, double angleWidth, double forceOff, double forceUp, double forceDown)
		{
			// For example, a width of 0.006 with a 0.005 angle gives 0.003 each side, and the
			// diagonals meet with no flat top.
			if ((endTime - startTime) <= 2 * angleWidth)
			{
				// Not enough space for left and right angle to meet, two lines suffice.
				angleWidth = (endTime - startTime) / 2;
			}
			else
			{
				AddHorizontalLine(startTime + angleWidth, endTime - angleWidth, forceUp);
				AddHorizontalLine(startTime + angleWidth, endTime - angleWidth, forceDown);
			}

			AddDiagonalLine(startTime, startTime + angleWidth, forceOff, forceUp);
			AddDiagonalLine(startTime, startTime + angleWidth, forceOff, forceDown);
			AddDiagonalLine(endTime - angleWidth, endTime, forceUp, forceOff);
			AddDiagonalLine(endTime - angleWidth, endTime, forceDown, forceOff);
		}

		private void AddDataPacketOutlineForElementAtBeginning(double startTime, double endTime, double angleWidth, double forceOff, double forceUp, double forceDown)
		{
			// Edge elements have an angle on one side only, so a single angle width is enough.
			if ((endTime - startTime) <= angleWidth)
			{
				// Not enough space for angle, just one diagonal.
				angleWidth = endTime - startTime;
			}
			else
			{
				AddHorizontalLine(startTime, endTime - angleWidth, forceUp);
				AddHorizontalLine(startTime, endTime - angleWidth, forceDown);
			}

			AddDiagonalLine(endTime - angleWidth, endTime, forceUp, forceOff);
			AddDiagonalLine(endTime - angleWidth, endTime, forceDown, forceOff);
		}

		private void AddDataPacketOutlineForElementAtEnd(double startTime, double endTime, double angleWidth, double forceOff, double forceUp, double forceDown)
		{
			if ((endTime - startTime) <= angleWidth)
			{
				// Not enough space for angle, just one diagonal.
				angleWidth = endTime - startTime;
			}
			else
			{
				AddHorizontalLine(startTime + angleWidth, endTime, forceUp);
				AddHorizontalLine(startTime + angleWidth, endTime, forceDown);
			}

			AddDiagonalLine(startTime, startTime + angleWidth, forceOff, forceUp);
			AddDiagonalLine(startTime, startTime + angleWidth, forceOff, forceDown);
		}

		private void AddDataPacketOutlineForSignalElementOnScreen(double startTime, double endTime, double forceUp, double forceDown)
		{
			// Only one element (filling the entire screen)
			AddHorizontalLine(startTime, endTime, forceUp);
			AddHorizontalLine(startTime, endTime, forceDown);
		}

		private void AddIndeterminateData(double startTime, double endTime, double angleWidth, double forceOff, double forceUp, double forceDown, int currentIndex)
		{
			if (currentIndex == 0 && currentIndex == busTiming.Length - 2)
			{
				AddIndeterminateDataForSingleElementOnScreen(startTime, endTime, forceUp, forceDown);
			}
			else if (currentIndex == 0)
			{
				AddIndeterminateDataForElementAtBeginning(startTime, endTime, angleWidth, forceOff, forceUp, forceDown);
			}
			else if (currentIndex == busTiming.Length - 2)
			{
				AddIndeterminateDataForElementAtEnd(startTime, endTime, angleWidth, forceOff, forceUp, forceDown);
			}
			else
			{
				AddIndeterminateDataForCompleteElement(startTime, endTime, angleWidth, forceOff, forceUp, forceDown);
			}
		}

		private void AddIndeterminateDataForCompleteElement(double startTime, double endTime, double angleWidth, double forceOff, double forceUp, double forceDown)
		{
			if ((endTime - startTime) <= 2 * angleWidth)
			{
				// Not enough space for left and right angle to meet, two lines suffice.
				angleWidth = (endTime - startTime) / 2;
			}

			// The six vertices trace a hexagon: left point, top edge, right point, then back along
			// the bottom.
			AddAreaVertex(startTime, forceOff);
			AddAreaVertex(startTime + angleWidth, forceUp);
			AddAreaVertex(endTime - angleWidth, forceUp);
			AddAreaVertex(endTime, forceOff);
			AddAreaVertex(endTime - angleWidth, forceDown);
			AddAreaVertex(startTime + angleWidth, forceDown);
		}

		private void AddIndeterminateDataForElementAtBeginning(double startTime, double endTime, double angleWidth, double forceOff, double forceUp, double forceDown)
		{
			if ((endTime - startTime) <= angleWidth)
			{
				// Not enough space for angle, just one diagonal.
				angleWidth = endTime - startTime;
			}

			AddAreaVertex(startTime, forceUp);
			AddAreaVertex(startTime + angleWidth, forceUp);
			AddAreaVertex(endTime - angleWidth, forceUp);
			AddAreaVertex(endTime, forceOff);
			AddAreaVertex(endTime - angleWidth, forceDown);
			AddAreaVertex(startTime, forceDown);
		}

		private void AddIndeterminateDataForElementAtEnd(double startTime, double endTime, double angleWidth, double forceOff, double forceUp, double forceDown)
		{
			if ((endTime - startTime) <= angleWidth)
			{
				// Not enough space for angle, just one diagonal.
				angleWidth = endTime - startTime;
			}

			AddAreaVertex(startTime, forceOff);
			AddAreaVertex(startTime + angleWidth, forceUp);
			AddAreaVertex(endTime - angleWidth, forceUp);
			AddAreaVertex(endTime, forceUp);
			AddAreaVertex(endTime, forceDown);
			AddAreaVertex(startTime + angleWidth, forceDown);
		}

		private void AddIndeterminateDataForSingleElementOnScreen(double startTime, double endTime, double forceUp, double forceDown)
		{
			// Only one element (filling the entire screen)
			AddAreaVertex(startTime, forceUp);
			// Repeated vertices keep the count at six, matching the other area shapes.
			AddAreaVertex(startTime, forceUp);
			AddAreaVertex(endTime, forceUp);
			AddAreaVertex(endTime, forceDown);
			AddAreaVertex(startTime, forceDown);
			AddAreaVertex(startTime, forceDown);
		}
	}
}
