/*
 * Finds open Windows Forms forms by their Name in Application.OpenForms, then raises, activates or
 * closes them, and computes a screen position that centers a form on the mouse pointer. The
 * close-by-name helpers look a form up with GetFormOpen and then call CloseForm(Form). Most
 * methods catch exceptions and pass them to DebugUtils.WriteLine, and the lookups return false or
 * null instead of throwing.
 */
using NordeMex.DebugUtilities;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NordeMex.Utilities
{
    public class FormUtilities
    {
        /// <summary>
        /// Names are compared with ==, so the match is exact and case-sensitive. Restoring the
        /// Normal state undoes minimized or maximized before the form is raised, and the method
        /// still returns true on a match even if that step fails.
        /// </summary>
        public static bool CheckIfFormIsAlreadyOpenAndBringToFron(string formName)
        {
            try
            {
                foreach (Form frm in Application.OpenForms)
                {
                    if (frm.Name == formName)
                    {
                        try
                        {
                            frm.WindowState = FormWindowState.Normal;
                            frm.BringToFront();
                        }
                        catch { }
                        return true;
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Проверяет открыта ли форма с указанным именем
        /// </summary>
        /// <param name="name">Имя формы</param>
        /// <returns>Открыта/Закрыта</returns>
        public static bool IsFormOpen(string name)
        {
            try
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Name.Equals(name))
                        return true;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" IsFormOpen(string name)  ", ex);
            }           
            return false;
        }

        /// <summary>
        /// Возвращает экземпляр открытой формы с указанным именем
        /// </summary>
        /// <param name="name">Имя формы</param>
        /// <returns></returns>
        public static Form GetFormOpen(string name)
        {
            try
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Name.Equals(name))
                        return form;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" IsFormOpen(string name)  ", ex);
            }

            return null;
        }

        /// <summary>
        /// Устанавливает фокус на форму
        /// </summary>
        /// <param name="form">Форма</param>
        public static void ActivateForm(Form form)
        {
            try
            {
                // Briefly making the form TopMost lifts it above other windows, and clearing the
                // flag again leaves it in front without keeping it pinned on top.
                form.TopMost = true;
                form.BringToFront();
                form.TopMost = false;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ActivateForm(Form form)  ", ex);
            }
        }

        /// <summary>
        /// Закрывает форму
        /// </summary>
        /// <param name="f">Экземпляр формы</param>
        public static void CloseForm(Form f)
        {
            try
            {
                f.Close();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" CloseForm(Form f)  ", ex);
            }
        }

        public static void CloseForm(string formName)
        {
            try
            {
                Form f = GetFormOpen(formName);
                if (f != null)
                {
                    CloseForm(f);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" CloseFormElementsBidInsert()  ", ex);
            }
        }

        /// <summary>
        /// Centers the form on the pointer, then pushes it back inside the working area of the
        /// screen under the pointer. With the pointer at (100, 300) and a 400 by 200 form, the
        /// corner is (-100, 200), and clamping X to 0 gives (0, 200). The right and bottom limits
        /// come from the working area's Width and Height.
        /// </summary>
        public static Point GetFormLocationByMouse(Form form)
        {
            Point location = CalcUpperCornerFromCenterPoint(Control.MousePosition, form.Size);
            var window = Screen.FromPoint(Control.MousePosition);
            if (location.X < 0)
            {
                location = new Point(0, location.Y);
            } else if (location.X + form.Width > window.WorkingArea.Width)
            {
                Rectangle screenRect = window.WorkingArea;
                location = new Point(screenRect.Width - form.Width, location.Y);
            }

            if (location.Y < 0)
            {
                location = new Point(location.X, 0);
            }
            else if (location.Y + form.Height > window.WorkingArea.Height)
            {                
                location = new Point(location.X, window.WorkingArea.Height - form.Height);
            }   

            return location;
        }

        /// <summary>
        /// Integer division rounds half sizes down: a form 401 pixels wide, centered at X 500, gets
        /// a corner X of 300.
        /// </summary>
        public static Point CalcUpperCornerFromCenterPoint(Point center, Size size)
        {
            return new Point(center.X - size.Width / 2, center.Y - size.Height / 2);
        }

        /// <summary>
        /// Works like CloseForm(string), using the fixed form name FormElementsBidInsert.
        /// </summary>
        public static void CloseFormElementsBidInsert()
        {
            try
            {
                Form f = GetFormOpen("FormElementsBidInsert");
                if (f != null)
                {
                    CloseForm(f);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" CloseFormElementsBidInsert()  ", ex);
            }
        }
    }
}
