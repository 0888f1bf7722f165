/*
 * Turns a photo into a twelve-month calendar. It paints white margins, draws six small month grids
 * in each of two opposite bands, and prints the year in the remaining strips. Apply works out the
 * layout from the bitmap's shape and the "Year" parameter, then calls RenderMonth once per month.
 * RenderMonth lays out a title, weekday headers, a rule and the day numbers, and draws each piece
 * of text through DrawText. Month names, weekday names and the first day of the week come from
 * local resources through Caption.
 */
using System;
using System.Web.UI;
using Aurigma.GraphicsMill;
using Aurigma.GraphicsMill.Drawing;
using Aurigma.GraphicsMill.Transforms;
using System.Drawing;
using Bitmap = Aurigma.GraphicsMill.Bitmap;
using Brush = System.Drawing.Brush;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;

namespace Aurigma.PhotoEditor.Effects
{
    public class CalendarEffect : SimpleEffect
    {
        private string _buttonImageFileName = Config.PhotoEditorLocation + "Images/Effects/FilterBorders/CalendarEffect.png";

        public override string ButtonImageFileName
        {
            get
            {
                return _buttonImageFileName;
            }
        }

        private void RenderMonth(DateTime month, Aurigma.GraphicsMill.Bitmap bitmap, System.Drawing.Rectangle targetRect)
        {
            string[] weekNames = new string[] {"Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", 
                                               "Saturday"};
            string[] monthNames = new string[] {"January", "February", "March", "April", "May", "June", "July",
                                                "August", "September", "October", "November", "December" };

            int firstDayOfWeek = 0;
            // The localized FirstDayOfWeek value is compared, ignoring case, with the English
            // names; when nothing matches, the week starts on Sunday (index 0).
            for (int i = 0; i < 7; i++)
            {
                if (Caption("FirstDayOfWeek").ToLower() == weekNames[i].ToLower())
                {
                    firstDayOfWeek = i;
                    break;
                }
            }

            // The grid is nine rows tall: two rows for the month name, one for weekday names, and
            // up to six week rows from row 3 down. Seven equal columns hold the days.
            float	lineHeight = targetRect.Height/9.0f;
            float	columnWidth = targetRect.Width/7.0f;

            // Font sizes scale with the target width, so the layout keeps its proportions at any
            // bitmap size.
            Font	font = new Font("tahoma", targetRect.Width/3.0f);

            RectangleF monthRect = new RectangleF(targetRect.Left, targetRect.Top, targetRect.Width, lineHeight*2.0f);


            DrawText(bitmap, Caption(monthNames[month.Month-1]), Color.Green, font, monthRect, StringAlignment.Center);

            //Render weekDays
            font.Dispose();
            font = new Font("", targetRect.Width/8.0f);
            for (int i=0;i<7;i++)
            {
                RectangleF weekRect = new RectangleF(targetRect.Left + columnWidth*i, targetRect.Top + lineHeight*2.0f, columnWidth, lineHeight);
                // The header cells rotate with the start day: with Monday first, column 0 shows
                // Monday and column 6 shows Sunday.
                string weekDay = Caption(weekNames[(i+firstDayOfWeek)%7]);
                DrawText(bitmap, weekDay, Color.Black, font, weekRect, StringAlignment.Center);
            }

            //Render horizontal line
            using (System.Drawing.Pen pen = new System.Drawing.Pen(Color.Black, 3))
            using (GdiGraphics graphics = bitmap.GetGdiGraphics())
            {
                // The rule is 3 pixels wide and sits at the top of row 3, between the headers and
                // the first week.
                graphics.DrawLine((Aurigma.GraphicsMill.Drawing.Pen)pen,
                    new Point(targetRect.Left, Convert.ToInt32(targetRect.Top + lineHeight * 3.0f)),
                    new Point(targetRect.Right, Convert.ToInt32(targetRect.Top + lineHeight * 3.0f)));
            }

            //Render days
            
            DateTime firstDayOfMonth = new DateTime(month.Year, month.Month, 1);
            int curDate = 0;
            int curLine = 0;
            int curColumn = 0;

            // Finds the column for the month's first day; DayOfWeek.ToString gives the English
            // name, which matches weekNames. Example: with Monday first and a month that starts on
            // Wednesday, day 1 goes in column 2.
            for (int i = 0; i < 7; i++)
            {
                if (weekNames[(firstDayOfWeek + i) % 7] == firstDayOfMonth.DayOfWeek.ToString())
                    curColumn = i;
            }

            font.Dispose();
            font = new Font("", targetRect.Width / 5.0f);

            // Steps one day at a time until the month changes, so 28 to 31 cells are drawn,
            // wrapping to a new row after column 6.
            while (firstDayOfMonth.AddDays(curDate).Month == month.Month)
            {
                float top = targetRect.Top + lineHeight * (3 + curLine);
                float left = targetRect.Left + columnWidth * curColumn;

                RectangleF dayRect = new RectangleF(left, top, columnWidth, lineHeight);
                DrawText(bitmap, (curDate + 1).ToString(), Color.Blue, font, dayRect, StringAlignment.Center);

                curColumn++;
                if (curColumn > 6)
                {
                    curColumn = 0;
                    curLine++;
                }
                curDate++;
            }
            font.Dispose();
        }

        private void DrawText(Aurigma.GraphicsMill.Bitmap bitmap, string text, System.Drawing.Color color, System.Drawing.Font font,
            RectangleF target, StringAlignment alignText)
        {
            using (Brush whiteBrush = new System.Drawing.SolidBrush(color))
            {
                // Alignment and LineAlignment get the same value, so Center centres the text both
                // ways, Near puts it at the top-left and Far at the bottom-right. NoClip lets text
                // run past the cell.
                using (StringFormat drawFormat = new StringFormat(StringFormatFlags.NoClip))
                {
                    drawFormat.Trimming = StringTrimming.Character;
                    drawFormat.Alignment = alignText;
                    drawFormat.LineAlignment = alignText;
                    using (System.Drawing.Graphics g = bitmap.GetGdiplusGraphics())
                    {
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                        g.DrawString(text, font, whiteBrush, target, drawFormat);
                    }
                }
            }
        }

        private void DrawYear(Bitmap bitmap, string year, RectangleF target, StringAlignment alignText)
        {
            // The year font is twice the strip's shorter side; for example, a 33 pixel strip gives
            // a size of 66.
            using (Font font = new Font("", Math.Min(target.Width, target.Height) * 2))
            {
                DrawText(bitmap, year, Color.Green, font, target, alignText);
            }
        }

        public override void Apply(Aurigma.GraphicsMill.Bitmap bitmap, float resizeFactor, System.Collections.ArrayList options)
		{
            using (GdiGraphics graphics = bitmap.GetGdiGraphics())
            {
                graphics.VerticalResolution = 28;
                graphics.HorizontalResolution = 28;
            }

            // True when the bitmap is taller than wide. In that case the months run in rows along
            // the top and bottom and the years go in side strips. Otherwise the months stack in
            // columns down the left and right, and the years go at the top and bottom.
            bool	calendarIsLandscape = bitmap.Width < bitmap.Height;

            // Each month cell is a square one sixth of the shorter side. Example: 600 by 900 gives
            // 100, borderWidth 5, borderSize 33 and paddingSize 12, because Convert.ToInt32 rounds
            // 12.5 to the even value.
            float	singleCalendarSize = (calendarIsLandscape)? bitmap.Width: bitmap.Height;
            singleCalendarSize /= 6.0f;

            int		borderWidth = Convert.ToInt32(singleCalendarSize / 20.0f);
            int		singleCalendarSizePix = Convert.ToInt32(singleCalendarSize);
            int		borderSize = Convert.ToInt32(singleCalendarSizePix / 3.0f);
            int		paddingSize = Convert.ToInt32(singleCalendarSizePix / 8.0f);

            Rectangle	borderRect;

            Aurigma.GraphicsMill.Drawing.SolidBrush	clearBrush = new Aurigma.GraphicsMill.Drawing.SolidBrush(RgbColor.White);
            int first = DateTime.Now.Year;
            int second = DateTime.Now.Year;

            // With no Year parameter, or a value not listed here, both years stay at the current
            // one; "middle" covers the current year and the next.
            if (Params["Year"] != null)
            {
                string param = Params["Year"].ToString().ToLower();
                if (param == "next")
                    first = second = DateTime.Now.Year + 1;
                if (param == "previous")
                    first = second = DateTime.Now.Year - 1;
                if (param == "current")
                    first = second = DateTime.Now.Year;
                if (param == "middle")
                {
                    first = DateTime.Now.Year;
                    second = DateTime.Now.Year + 1;
                }
            }

            if (calendarIsLandscape)
            {
                using (GdiGraphics graphics = bitmap.GetGdiGraphics())
                {
                    // Clears white bands one cell plus padding tall at the top and bottom, then
                    // strips borderSize wide down both sides for the year text.
                    borderRect = new Rectangle(0, 0, bitmap.Width, singleCalendarSizePix + paddingSize);
                    graphics.FillRectangle(clearBrush, borderRect);
                    borderRect = new Rectangle(0, bitmap.Height - singleCalendarSizePix - paddingSize, bitmap.Width, singleCalendarSizePix + paddingSize);
                    graphics.FillRectangle(clearBrush, borderRect);

                    borderRect = new Rectangle(0, 0, borderSize, bitmap.Height);
                    graphics.FillRectangle(clearBrush, borderRect);
                    borderRect = new Rectangle(bitmap.Width - borderSize, 0, borderSize, bitmap.Height);
                    graphics.FillRectangle(clearBrush, borderRect);
                }

                // The year strips span the height between the two month bands; the first year is
                // aligned Near and the second Far.
                RectangleF rect = new RectangleF(0, singleCalendarSizePix + paddingSize, borderSize, bitmap.Height - 2 * (singleCalendarSizePix + paddingSize));
                DrawYear(bitmap, first.ToString(), rect, StringAlignment.Near);

                rect = new RectangleF(bitmap.Width - borderSize, singleCalendarSizePix + paddingSize, borderSize, bitmap.Height - 2 * (singleCalendarSizePix + paddingSize));
                DrawYear(bitmap, second.ToString(), rect, StringAlignment.Far);
            }
            else
            {
                using (GdiGraphics graphics = bitmap.GetGdiGraphics())
                {
                    // Mirrors the other branch: bands are cleared down the left and right, and the
                    // year strips run along the top and bottom.
                    borderRect = new Rectangle(0, 0, singleCalendarSizePix + paddingSize, bitmap.Height);
                    graphics.FillRectangle(clearBrush, borderRect);
                    borderRect = new Rectangle(bitmap.Width - singleCalendarSizePix - paddingSize, 0, singleCalendarSizePix + paddingSize, bitmap.Height);
                    graphics.FillRectangle(clearBrush, borderRect);

                    borderRect = new Rectangle(0, 0, bitmap.Width, borderSize);
                    graphics.FillRectangle(clearBrush, borderRect);
                    borderRect = new Rectangle(0, bitmap.Height - borderSize, bitmap.Width, borderSize);
                    graphics.FillRectangle(clearBrush, borderRect);
                }

                RectangleF rect = new RectangleF(singleCalendarSizePix + paddingSize, 0, bitmap.Width - 2 * (singleCalendarSizePix + paddingSize), borderSize);
                DrawYear(bitmap, first.ToString(), rect, StringAlignment.Near);

                rect = new RectangleF(singleCalendarSizePix + paddingSize, bitmap.Height - borderSize, bitmap.Width - 2 * (singleCalendarSizePix + paddingSize), borderSize);
                DrawYear(bitmap, second.ToString(), rect, StringAlignment.Far);
            }

            // For one year, the first band shows January to June and the second July to December.
            // For two years, the first band shows July to December of the first year and the
            // second January to June of the next.
            DateTime	firstMonth = new DateTime(first, (first == second) ? 1 : 7, 1);
            DateTime	secondMonth = new DateTime(second, (first == second) ? 7 : 1, 1);

            // Each pass draws month i in both bands. Cells are inset by borderWidth on every side,
            // so a 100 pixel cell holds a 90 by 90 month.
            for (int i = 0; i < 6; i++)
            {
                float top = (calendarIsLandscape) ? 0 : i * singleCalendarSize;
                float left = (calendarIsLandscape) ? i * singleCalendarSize : 0;

                Rectangle calendarRect = new Rectangle(Convert.ToInt32(left) + borderWidth, Convert.ToInt32(top) + borderWidth, singleCalendarSizePix - 2 * borderWidth, singleCalendarSizePix - 2 * borderWidth);
                RenderMonth(firstMonth.AddMonths(i), bitmap, calendarRect);

                // The second band sits against the far edge, one cell in from the bottom or right.
                top = (calendarIsLandscape) ? bitmap.Height - singleCalendarSizePix : i * singleCalendarSize;
                left = (calendarIsLandscape) ? i * singleCalendarSize : bitmap.Width - singleCalendarSizePix;
                calendarRect = new Rectangle(Convert.ToInt32(left) + borderWidth, Convert.ToInt32(top) + borderWidth, singleCalendarSizePix - 2 * borderWidth, singleCalendarSizePix - 2 * borderWidth);
                RenderMonth(secondMonth.AddMonths(i), bitmap, calendarRect);
            }
		}
    }
}
