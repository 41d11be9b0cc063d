/*
 * Handles the events of the client home page: a row of tab frames, a detail panel for plate
 * errors, profile editing, routine listing and deletion, and Excel report exports. Each tab
 * handler calls ResetFrameColors first and then colors the chosen frame and stores it in
 * CurrentView, so only one tab is highlighted at a time. Server work goes through the shared
 * facade field, and the current user's id and email come from AuthenticationRepository.
 * RoutineItemTapped stores the tapped routine in userdTapped, and OnYesButtonPressed later reads
 * it to choose between deleting that routine and deleting every routine in routines.
 */
using System;
using System.Collections.Generic;
using DorteTec.Plugin;
using DorteTec.Plugin.Interfaces;
using DorteTec.Utils;
using DorteTec.Views.Interfaces;
using DorteTec.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorteTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClienteHomePage : ContentPage, IClienteHomePage, IInvokable
    {
        private void PlateFrameSelected(object sender, EventArgs e)
        {
            // The reset has to come before the highlight, because it sets every tab frame to LIGHT
            // and would otherwise undo the CALENDAR color applied next.
            ResetFrameColors();
            PlateFrame.BackgroundColor = Color.FromHex(BackgroundColors.CALENDAR);
            CurrentView = PlateFrame;
        }

        private void MonitorFrame_Selected(object sender, EventArgs e)
        {
            ResetFrameColors();
            MonitorFrame.BackgroundColor = Color.FromHex(BackgroundColors.CALENDAR);
            CurrentView = MonitorFrame;
        }

        private void ProfileFrame_Selected(object sender, EventArgs e)
        {
            ResetFrameColors();
            ProfileFrame.BackgroundColor = Color.FromHex(BackgroundColors.CALENDAR);
            CurrentView = ProfileFrame;
        }

        private void UserReportsFrameSelected(object sender, EventArgs e)
        {
            ResetFrameColors();
            UserReportsFrame.BackgroundColor = Color.FromHex(BackgroundColors.CALENDAR);
            CurrentView = UserReportsFrame;
        }

        private void MonthReportFrameSelected(object sender, EventArgs e)
        {
            ResetFrameColors();
            CurrentMonthReportFrame.BackgroundColor = Color.FromHex(BackgroundColors.CALENDAR);
            CurrentView = CurrentMonthReportFrame;
        }

        private void CollectionReportFrameSelected(object sender, EventArgs e)
        {
            ResetFrameColors();
            ExportDataFrame.BackgroundColor = Color.FromHex(BackgroundColors.CALENDAR);
            CurrentView = ExportDataFrame;
        }

        /// <summary>
        /// Export2 is reset along with the tab frames, so switching tabs also clears any color left
        /// on that button.
        /// </summary>
        private void ResetFrameColors()
        {
            PlateFrame.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
            MonitorFrame.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
            ProfileFrame.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
            UserReportsFrame.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
            CurrentMonthReportFrame.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
            ExportDataFrame.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
            Export2.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
        }

        /// <summary>
        /// The modal is closed only when the user confirms; a negative answer leaves the page as it
        /// is.
        /// </summary>
        private async void ReportButtonSelected(object sender, EventArgs e)
        {
            if (await DorteTecUtils.DisplayConfirmationMessage(ViewStrings.DISPLAY_MESSAGE_ERRORS_DETECTED_TO_DELIVER))
            {
                await NavigationPage.Navigation.PopModalAsync();
            }
        }

        /// <summary>
        /// The handler dispatches on the runtime type of sender, not on the event args, and any
        /// sender other than AppointmentData, AlimentEvent or Diet does nothing. An empty error
        /// list shows NoErrorsReportedLabel and hides PlateErrorsList, so a count of 0 shows the
        /// label and a count of 3 shows the list.
        /// </summary>
        private async void PlateListItemTapped(object sender, EventArgs e)
        {
            if (sender is AppointmentData)
            {
                AppointmentData eventData = (AppointmentData) sender;
                // Appointments are looked up by their HomeReportId, the same key used for aliment
                // events below.
                List<ErrorWithFrequency> errorWithFrequencies = await facade.GetEncounteredErrors(eventData.HomeReportId);
                PlateErrorsList.ItemsSource = errorWithFrequencies;
                if (errorWithFrequencies.Count == 0)
                {
                    NoErrorsReportedLabel.IsVisible = true;
                    PlateErrorsList.IsVisible = false;
                } else
                {
                    NoErrorsReportedLabel.IsVisible = false;
                    PlateErrorsList.IsVisible = true;
                }
                // Passing this as sender switches to the plate tab before the detail frame is
                // shown and filled.
                PlateFrameSelected(this, e);
                PlateDetailFrame.IsVisible = true;
                PlateNameLabel.Text = eventData.PlateName;
                AlimentLabel.Text = eventData.AlimentName;
                DietLabel.Text = eventData.DietName;
                DateLabel.Text = ViewStrings.PLATE_EVENT_DATE + eventData.Date;
            } else if (sender is AlimentEvent)
            {
                AlimentEvent eventData = (AlimentEvent) sender;
                List<ErrorWithFrequency> errorWithFrequencies = await facade.GetEncounteredErrors(eventData.HomeReportId);
                PlateErrorsList.ItemsSource = errorWithFrequencies;
                if (errorWithFrequencies.Count == 0)
                {
                    NoErrorsReportedLabel.IsVisible = true;
                    PlateErrorsList.IsVisible = false;
                } else
                {
                    NoErrorsReportedLabel.IsVisible = false;
                    PlateErrorsList.IsVisible = true;
                }
                PlateFrameSelected(this, e);
                PlateDetailFrame.IsVisible = true;
                // An aliment event has no separate plate name, so both the plate and aliment
                // labels show the aliment name.
                PlateNameLabel.Text = eventData.AlimentName;
                AlimentLabel.Text = eventData.AlimentName;
                DietLabel.Text = eventData.DietName;
                DateLabel.Text = ViewStrings.PLATE_EVENT_DATE + eventData.Date;
            }
            else if (sender is Diet)
            {
                Diet eventData = (Diet)sender;
                // Diets are looked up by their own Id through the diet-specific call rather than
                // by a report id.
                List<ErrorWithFrequency> errorWithFrequencies = await facade.GetEncounteredDietErrors(eventData.Id);
                PlateErrorsList.ItemsSource = errorWithFrequencies;
                if (errorWithFrequencies.Count == 0)
                {
                    NoErrorsReportedLabel.IsVisible = true;
                    PlateErrorsList.IsVisible = false;
                } else
                {
                    NoErrorsReportedLabel.IsVisible = false;
                    PlateErrorsList.IsVisible = true;
                }
                PlateFrameSelected(this, e);
                PlateDetailFrame.IsVisible = true;
                PlateNameLabel.Text = eventData.Name;
                // A diet has no single aliment, so that label is cleared instead of keeping text
                // from an earlier tap.
                AlimentLabel.Text = string.Empty;
                DietLabel.Text = eventData.Name + ViewStrings.DIET;
                DateLabel.Text = ViewStrings.PLATE_EVENT_DATE + eventData.InitialDate.ToString();
            }
        }

        private async void UpdateButtonPressed(object sender, EventArgs e)
        {
            // Only Username is required; Email is sent as typed, even when empty.
            if (string.IsNullOrEmpty(Username.Text))
            {
                await DorteTecUtils.DisplayAlertMessage(ViewStrings.MISSING_FIELDS_ERROR);
            }
            else
            {
                // The result of this first call supplies the message shown at the end, whatever
                // the outcome of the email update.
                ResultDto result = await facade.UpdateClient(new UpdateClientDto
                {
                    Name = Username.Text,
                    Email = Email.Text,
                    Id = AuthenticationRepository.GetId()
                });

                // The comparison has to run before UpdateInfo overwrites the stored email; in the
                // other order the two values would always match and the email update would never
                // be sent.
                if(Email.Text != AuthenticationRepository.GetEmail())
                {
                    await facade.UpdateClientEmail(new UpdateClientEmail
                    {
                        Email = Email.Text,
                        FirebaseToken = await AuthenticationRepository.GetPublicFirebaseToken()
                    });
                }

                // The cached name and email are refreshed so that the next update compares against
                // the new email.
                AuthenticationRepository.UpdateInfo(Username.Text, Email.Text);

                await DorteTecUtils.DisplayAlertMessage(result.Message);
            }
        }

        private async void ChangePasswordButtonPressed(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new PasswordChangePage());
        }

        /// <summary>
        /// When a routine has been tapped, only that one is deleted; otherwise every routine in
        /// routines is deleted, one awaited call at a time. userdTapped is not cleared here, so a
        /// later call still targets the same routine.
        /// </summary>
        public async void OnYesButtonPressed()
        {
            if (userdTapped != null)
            {
                await facade.DeleteClientRoutine(userdTapped.Id);
            }
            else
            {
                // Enumerating routines is not disturbed, because routines is only replaced after
                // the loop has finished.
                foreach (ClientRoutineDto routine in routines)
                {
                    await facade.DeleteClientRoutine(routine.Id);
                }
            }

            // The list is reloaded from the server. When null comes back, routines and RoutineList
            // keep their previous contents, including deleted entries.
            ClientRoutineDto model = await facade.GetClientRoutines(AuthenticationRepository.GetId());
            if (model != null)
            {
                routines = model.Routines;
                RoutineList.ItemsSource = routines;
            }
        }

        private async void ExportClientCustomExcel(object sender, EventArgs e)
        {
            // Both buttons stay disabled while a request runs, which blocks repeated taps, and are
            // enabled again at the end whatever the sender was.
            Export.IsEnabled = false;
            Export2.IsEnabled = false;
            if (sender == Export)
            {
                EffortItem item = (EffortItem)EffortAndUnderstandingPicker.SelectedItem;
                UnderstandingItem item1 = (UnderstandingItem)UnderstandingPicker.SelectedItem;
                MoodItem item2 = (MoodItem)MoodPicker.SelectedItem;
                // The filtered report needs all three pickers set; with any one empty, the
                // missing-fields alert is shown and nothing is requested.
                if (item != null && item1 != null && item2 != null)
                {
                    await facade.GetClientCustomExcelReport(AuthenticationRepository.GetId(), item.EffortId, item1.UnderstandingId, item2.MoodId);
                }
                else
                {
                    await DorteTecUtils.DisplayAlertMessage(ViewStrings.MISSING_FIELDS_ERROR);
                }
            }
            else if (sender == Export2)
            {
                await facade.GetCustomExcelReport();
            }
            // The background colors are reset here even though this handler never changes them,
            // which clears any highlight left from another path.
            Export.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
            Export2.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
            Export.IsEnabled = true;
            Export2.IsEnabled = true;
        }

        /// <summary>
        /// The tapped frame is highlighted and both frames are disabled until the request for the
        /// fixed "Last Week" or "Last Month" period returns. A sender that matches neither frame
        /// goes straight to ResetExcelExport.
        /// </summary>
        private async void ExportClientLightExcel(object sender, EventArgs e)
        {
            if (sender == ExportClientExcelWeekFrame)
            {
                ExportClientExcelWeekFrame.BackgroundColor = Color.FromHex(BackgroundColors.CALENDAR);
                ExportClientExcelWeekFrame.IsEnabled = false;
                ExportClientExcelMonthFrame.IsEnabled = false;
                await facade.GetClientLightExcelReport(AuthenticationRepository.GetId(),"Last Week");
            }
            else if (sender == ExportClientExcelMonthFrame)
            {
                ExportClientExcelMonthFrame.BackgroundColor = Color.FromHex(BackgroundColors.CALENDAR);
                ExportClientExcelMonthFrame.IsEnabled = false;
                ExportClientExcelWeekFrame.IsEnabled = false;
                await facade.GetClientLightExcelReport(AuthenticationRepository.GetId(), "Last Month");
            }
            ResetExcelExport();
        }

        /// <summary>
        /// Re-enables both period frames and sets both back to LIGHT, undoing the highlight and
        /// lock set in ExportClientLightExcel.
        /// </summary>
        private void ResetExcelExport()
        {
            ExportClientExcelWeekFrame.IsEnabled = true;
            ExportClientExcelMonthFrame.IsEnabled = true;
            ExportClientExcelWeekFrame.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
            ExportClientExcelMonthFrame.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
        }

        private async void RoutineItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped routine is stored first so OnYesButtonPressed can delete it. Its days are
            // then fetched by routine id and shown in the detail frame.
            userdTapped = (ClientRoutineDto)e.Item;
            List<ClientRoutineDayDto> result = await facade.GetClientRoutineDays(((ClientRoutineDto)e.Item).Id);

            RoutineDaysList.ItemsSource = result;

            RoutineDaysDetailFrame.IsVisible = true;
        }

        private void RegularRoutineFrameSelected(object sender, EventArgs e)
        {
            // This first assignment is undone by ResetRoutineFrameColors, so the color that
            // remains comes from the assignment after the reset.
            RegularRoutineFrame.BackgroundColor = Color.FromHex(BackgroundColors.CALENDAR);
            ResetRoutineFrameColors();
            RegularRoutineFrame.BackgroundColor = Color.FromHex(BackgroundColors.CALENDAR);
            RoutineSFrame.IsVisible = true;
            RoutineVFrame.IsVisible = false;
        }

        /// <summary>
        /// Hides both routine frames and sets both selector frames to LIGHT; the caller then shows
        /// the frame it needs.
        /// </summary>
        private void ResetRoutineFrameColors()
        {
            RoutineSFrame.IsVisible = false;
            RoutineVFrame.IsVisible = false;
            RegularRoutineFrame.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
            VariableRoutineFrame.BackgroundColor = Color.FromHex(BackgroundColors.LIGHT);
        }
    }
}
