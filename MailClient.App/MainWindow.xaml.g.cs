#pragma warning disable 1591

namespace MailClient.App
{
    /// <summary>
    /// MainWindow.
    /// </summary>
    public sealed partial class MainWindow : global::Microsoft.UI.Xaml.Window, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
    
        /// <summary>
        /// MainWindow_obj1_Bindings. Provides efficient set of APIs to interact with
        /// corresponding generated source code for result of
        /// ResolveNamedElements with internalTypeName=MailClient.App.MainWindow.
        /// </summary>
        private partial class MainWindow_obj1_Bindings : global::Microsoft.UI.Xaml.Markup.IComponentConnector, IMainWindow_Bindings
        {
            private bool TryGet_Reader_IsTranslationVisible(out bool val)
            {
                if (TryGet_Reader(out global::MailClient.Presentation.ViewModels.MessageReaderViewModel result) && result != null)
                {
                    val = result.IsTranslationVisible;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_Reader_State(out global::MailClient.Presentation.Services.ViewState val)
            {
                if (TryGet_Reader(out global::MailClient.Presentation.ViewModels.MessageReaderViewModel result) && result != null)
                {
                    val = result.State;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_Reader_ShowPlainText(out bool val)
            {
                if (TryGet_Reader(out global::MailClient.Presentation.ViewModels.MessageReaderViewModel result) && result != null)
                {
                    val = result.ShowPlainText;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_Reader_TranslationState(out global::MailClient.Presentation.ViewModels.TranslationState val)
            {
                if (TryGet_Reader(out global::MailClient.Presentation.ViewModels.MessageReaderViewModel result) && result != null)
                {
                    val = result.TranslationState;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_Reader_IsDemoTranslation(out bool val)
            {
                if (TryGet_Reader(out global::MailClient.Presentation.ViewModels.MessageReaderViewModel result) && result != null)
                {
                    val = result.IsDemoTranslation;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_Reader_IsFlagged(out bool val)
            {
                if (TryGet_Reader(out global::MailClient.Presentation.ViewModels.MessageReaderViewModel result) && result != null)
                {
                    val = result.IsFlagged;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_Reader_IsRead(out bool val)
            {
                if (TryGet_Reader(out global::MailClient.Presentation.ViewModels.MessageReaderViewModel result) && result != null)
                {
                    val = result.IsRead;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_Reader_IsInTrash(out bool val)
            {
                if (TryGet_Reader(out global::MailClient.Presentation.ViewModels.MessageReaderViewModel result) && result != null)
                {
                    val = result.IsInTrash;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_ViewModel_Banner(out global::MailClient.Application.Errors.UserFacingError val)
            {
                if (TryGet_ViewModel(out global::MailClient.Presentation.ViewModels.ShellViewModel result) && result != null)
                {
                    val = result.Banner;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_ViewModel_ListState(out global::MailClient.Presentation.Services.ViewState val)
            {
                if (TryGet_ViewModel(out global::MailClient.Presentation.ViewModels.ShellViewModel result) && result != null)
                {
                    val = result.ListState;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_ViewModel_IsShowingDrafts(out bool val)
            {
                if (TryGet_ViewModel(out global::MailClient.Presentation.ViewModels.ShellViewModel result) && result != null)
                {
                    val = result.IsShowingDrafts;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_ViewModel_CanLoadMore(out bool val)
            {
                if (TryGet_ViewModel(out global::MailClient.Presentation.ViewModels.ShellViewModel result) && result != null)
                {
                    val = result.CanLoadMore;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_ViewModel_IsSearchActive(out bool val)
            {
                if (TryGet_ViewModel(out global::MailClient.Presentation.ViewModels.ShellViewModel result) && result != null)
                {
                    val = result.IsSearchActive;
                    return true;
                }
                val = default;
                return false;
            }
            private bool TryGet_ViewModel_IsOnline(out bool val)
            {
                if (TryGet_ViewModel(out global::MailClient.Presentation.ViewModels.ShellViewModel result) && result != null)
                {
                    val = result.IsOnline;
                    return true;
                }
                val = default;
                return false;
            }
            private void Invoke_MailClient_App_Ui_M_Positive_94056666(int phase)
            {
                if (!TryGet_ViewModel_ConflictCount(out int val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Positive(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj10, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Visible_1096407126(int phase)
            {
                if (!TryGet_ViewModel_IsSyncing(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Visible(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj11, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_ConflictText_94056666(int phase)
            {
                if (!TryGet_ViewModel_ConflictCount(out int val))
                {
                    return;
                }
                string __boundValue = global::MailClient.App.Ui.ConflictText(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj12, __boundValue, null);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Visible_4256588301(int phase)
            {
                if (!TryGet_ViewModel_ShowNoAccounts(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Visible(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj17, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Visible_2039465859(int phase)
            {
                if (!TryGet_Reader_HasMessage(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Visible(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj24, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_BlockedImagesText_2310246629(int phase)
            {
                if (!TryGet_Reader_BlockedImagesCount(out int val))
                {
                    return;
                }
                string __boundValue = global::MailClient.App.Ui.BlockedImagesText(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_InfoBar_Message(obj25, __boundValue, null);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Visible_3716457205(int phase)
            {
                if (!TryGet_Reader_IsTranslationVisible(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Visible(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj26, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_3013560902(int phase)
            {
                const string p1__ = "Ready";
                if (!TryGet_Reader_State(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj28, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_3993745270(int phase)
            {
                const string p1__ = "Idle,Empty,Error,Loading";
                if (!TryGet_Reader_State(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj29, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_103595427(int phase)
            {
                const string p1__ = "Loading";
                if (!TryGet_Reader_State(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj30, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_1269224393(int phase)
            {
                const string p1__ = "Idle";
                if (!TryGet_Reader_State(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj31, __boundValue);
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj32, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_3668955346(int phase)
            {
                const string p1__ = "Empty,Error";
                if (!TryGet_Reader_State(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj33, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Collapsed_1580728238(int phase)
            {
                if (!TryGet_Reader_ShowPlainText(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Collapsed(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj35, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Visible_1580728238(int phase)
            {
                if (!TryGet_Reader_ShowPlainText(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Visible(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj36, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_TranslationTitle_476896996(int phase)
            {
                if (!TryGet_Reader_TranslationState(out global::MailClient.Presentation.ViewModels.TranslationState val))
                {
                    return;
                }
                if (!TryGet_Reader_IsDemoTranslation(out bool val_1))
                {
                    return;
                }
                string __boundValue = global::MailClient.App.Ui.TranslationTitle(val, val_1);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_InfoBar_Title(obj46, __boundValue, null);
                }
            }
            private void Invoke_MailClient_App_Ui_M_TranslationSeverity_476896996(int phase)
            {
                if (!TryGet_Reader_TranslationState(out global::MailClient.Presentation.ViewModels.TranslationState val))
                {
                    return;
                }
                if (!TryGet_Reader_IsDemoTranslation(out bool val_1))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Controls.InfoBarSeverity __boundValue = global::MailClient.App.Ui.TranslationSeverity(val, val_1);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_InfoBar_Severity(obj46, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Translation_3460367669(int phase)
            {
                const string p1__ = "Translating";
                if (!TryGet_Reader_TranslationState(out global::MailClient.Presentation.ViewModels.TranslationState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Translation(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj47, __boundValue);
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj51, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Translation_2143033827(int phase)
            {
                const string p1__ = "Completed";
                if (!TryGet_Reader_TranslationState(out global::MailClient.Presentation.ViewModels.TranslationState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Translation(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj48, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_FlagLabel_89001560(int phase)
            {
                if (!TryGet_Reader_IsFlagged(out bool val))
                {
                    return;
                }
                string __boundValue = global::MailClient.App.Ui.FlagLabel(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_AppBarButton_Label(obj63, __boundValue, null);
                }
            }
            private void Invoke_MailClient_App_Ui_M_ReadLabel_1396120602(int phase)
            {
                if (!TryGet_Reader_IsRead(out bool val))
                {
                    return;
                }
                string __boundValue = global::MailClient.App.Ui.ReadLabel(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_AppBarButton_Label(obj65, __boundValue, null);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Visible_1664659495(int phase)
            {
                if (!TryGet_Reader_IsInTrash(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Visible(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj67, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_PlainTextLabel_1580728238(int phase)
            {
                if (!TryGet_Reader_ShowPlainText(out bool val))
                {
                    return;
                }
                string __boundValue = global::MailClient.App.Ui.PlainTextLabel(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_AppBarButton_Label(obj68, __boundValue, null);
                }
            }
            private void Invoke_MailClient_App_Ui_M_IsNotNull_2394358169(int phase)
            {
                if (!TryGet_ViewModel_Banner(out global::MailClient.Application.Errors.UserFacingError val))
                {
                    return;
                }
                bool __boundValue = global::MailClient.App.Ui.IsNotNull(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_InfoBar_IsOpen(obj69, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_BannerMessage_2394358169(int phase)
            {
                if (!TryGet_ViewModel_Banner(out global::MailClient.Application.Errors.UserFacingError val))
                {
                    return;
                }
                string __boundValue = global::MailClient.App.Ui.BannerMessage(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_InfoBar_Message(obj69, __boundValue, null);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_4252610615(int phase)
            {
                const string p1__ = "Ready";
                if (!TryGet_ViewModel_ListState(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj70, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_4291142094(int phase)
            {
                const string p1__ = "Loading";
                if (!TryGet_ViewModel_ListState(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj71, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_3414362150(int phase)
            {
                const string p1__ = "Empty,NoResults,Error";
                if (!TryGet_ViewModel_ListState(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj72, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Visible_2818312384(int phase)
            {
                if (!TryGet_ViewModel_IsShowingDrafts(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Visible(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj73, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_772478685(int phase)
            {
                const string p1__ = "Empty";
                if (!TryGet_ViewModel_ListState(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj81, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_3547395743(int phase)
            {
                const string p1__ = "NoResults";
                if (!TryGet_ViewModel_ListState(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj82, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_State_3817186100(int phase)
            {
                const string p1__ = "Error";
                if (!TryGet_ViewModel_ListState(out global::MailClient.Presentation.Services.ViewState val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.State(val, p1__);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj83, __boundValue);
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj85, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Visible_2768795024(int phase)
            {
                if (!TryGet_ViewModel_CanLoadMore(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Visible(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj98, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Visible_194852649(int phase)
            {
                if (!TryGet_ViewModel_IsSearchActive(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Visible(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj100, __boundValue);
                }
            }
            private void Invoke_MailClient_App_Ui_M_Collapsed_3386010418(int phase)
            {
                if (!TryGet_ViewModel_IsOnline(out bool val))
                {
                    return;
                }
                global::Microsoft.UI.Xaml.Visibility __boundValue = global::MailClient.App.Ui.Collapsed(val);
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj104, __boundValue);
                }
            }
            private void CompleteUpdate(int phase)
            {
                global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate> localPendingFunctionBindings = PendingFunctionBindings;
                PendingFunctionBindings = new global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate>();
                foreach (InvokeFunctionDelegate function in localPendingFunctionBindings.Values)
                {
                    function(phase);
                }
            }
            private void Update_(global::MailClient.App.MainWindow obj, int phase)
            {
                if (obj != null)
                {
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        Update_ViewModel(obj.ViewModel, phase);
                        Update_Reader(obj.Reader, phase);
                    }
                }
                else
                {
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        UpdateFallback_ViewModel(phase);
                    }
                }
                Update_MailClient_App_Ui_M_Positive_94056666(phase);
                Update_MailClient_App_Ui_M_Visible_1096407126(phase);
                Update_MailClient_App_Ui_M_ConflictText_94056666(phase);
                Update_MailClient_App_Ui_M_Visible_4256588301(phase);
                Update_MailClient_App_Ui_M_Visible_2039465859(phase);
                Update_MailClient_App_Ui_M_BlockedImagesText_2310246629(phase);
                Update_MailClient_App_Ui_M_Visible_3716457205(phase);
                Update_MailClient_App_Ui_M_State_3013560902(phase);
                Update_MailClient_App_Ui_M_State_3993745270(phase);
                Update_MailClient_App_Ui_M_State_103595427(phase);
                Update_MailClient_App_Ui_M_State_1269224393(phase);
                Update_MailClient_App_Ui_M_State_3668955346(phase);
                Update_MailClient_App_Ui_M_Collapsed_1580728238(phase);
                Update_MailClient_App_Ui_M_Visible_1580728238(phase);
                Update_MailClient_App_Ui_M_TranslationTitle_476896996(phase);
                Update_MailClient_App_Ui_M_TranslationSeverity_476896996(phase);
                Update_MailClient_App_Ui_M_Translation_3460367669(phase);
                Update_MailClient_App_Ui_M_Translation_2143033827(phase);
                Update_MailClient_App_Ui_M_FlagLabel_89001560(phase);
                Update_MailClient_App_Ui_M_ReadLabel_1396120602(phase);
                Update_MailClient_App_Ui_M_Visible_1664659495(phase);
                Update_MailClient_App_Ui_M_PlainTextLabel_1580728238(phase);
                Update_MailClient_App_Ui_M_IsNotNull_2394358169(phase);
                Update_MailClient_App_Ui_M_BannerMessage_2394358169(phase);
                Update_MailClient_App_Ui_M_State_4252610615(phase);
                Update_MailClient_App_Ui_M_State_4291142094(phase);
                Update_MailClient_App_Ui_M_State_3414362150(phase);
                Update_MailClient_App_Ui_M_Visible_2818312384(phase);
                Update_MailClient_App_Ui_M_State_772478685(phase);
                Update_MailClient_App_Ui_M_State_3547395743(phase);
                Update_MailClient_App_Ui_M_State_3817186100(phase);
                Update_MailClient_App_Ui_M_Visible_2768795024(phase);
                Update_MailClient_App_Ui_M_Visible_194852649(phase);
                Update_MailClient_App_Ui_M_Collapsed_3386010418(phase);
                CompleteUpdate(phase);
            }
            private void Update_ViewModel(global::MailClient.Presentation.ViewModels.ShellViewModel obj, int phase)
            {
                bindingsTracking.UpdateChildListeners_ViewModel(obj);
                if (obj != null)
                {
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        Update_ViewModel_ConnectionText(obj.ConnectionText, phase);
                        Update_ViewModel_SyncStatusText(obj.SyncStatusText, phase);
                        Update_ViewModel_ConflictCount(obj.ConflictCount, phase);
                        Update_ViewModel_IsSyncing(obj.IsSyncing, phase);
                        Update_ViewModel_IsSyncProgressIndeterminate(obj.IsSyncProgressIndeterminate, phase);
                        Update_ViewModel_SyncProgress(obj.SyncProgress, phase);
                    }
                    if ((phase & (NotPhased | (1 << 0))) != 0)
                    {
                        Update_ViewModel_DismissConflictsCommand(obj.DismissConflictsCommand, phase);
                        Update_ViewModel_ComposeCommand(obj.ComposeCommand, phase);
                    }
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        Update_ViewModel_ShowNoAccounts(obj.ShowNoAccounts, phase);
                    }
                    if ((phase & (NotPhased | (1 << 0))) != 0)
                    {
                        Update_ViewModel_AddAccountCommand(obj.AddAccountCommand, phase);
                    }
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        Update_ViewModel_Banner(obj.Banner, phase);
                    }
                    if ((phase & (NotPhased | (1 << 0))) != 0)
                    {
                        Update_ViewModel_Messages(obj.Messages, phase);
                    }
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        Update_ViewModel_ListState(obj.ListState, phase);
                    }
                    if ((phase & (NotPhased | (1 << 0))) != 0)
                    {
                        Update_ViewModel_LocalDrafts(obj.LocalDrafts, phase);
                    }
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        Update_ViewModel_IsShowingDrafts(obj.IsShowingDrafts, phase);
                        Update_ViewModel_ListStateText(obj.ListStateText, phase);
                    }
                    if ((phase & (NotPhased | (1 << 0))) != 0)
                    {
                        Update_ViewModel_SyncNowCommand(obj.SyncNowCommand, phase);
                    }
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        Update_ViewModel_CanLoadMore(obj.CanLoadMore, phase);
                    }
                    if ((phase & (NotPhased | (1 << 0))) != 0)
                    {
                        Update_ViewModel_LoadMoreCommand(obj.LoadMoreCommand, phase);
                    }
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        Update_ViewModel_ListTitle(obj.ListTitle, phase);
                        Update_ViewModel_IsSearchActive(obj.IsSearchActive, phase);
                    }
                    if ((phase & (NotPhased | (1 << 0))) != 0)
                    {
                        Update_ViewModel_ClearSearchCommand(obj.ClearSearchCommand, phase);
                    }
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        Update_ViewModel_SearchQuery(obj.SearchQuery, phase);
                        Update_ViewModel_IsOnline(obj.IsOnline, phase);
                    }
                }
                else
                {
                    if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                    {
                        UpdateFallback_ViewModel_Banner(phase);
                    }
                }
            }
            private void Update_ViewModel_ConnectionText(string obj, int phase)
            {
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj8, obj, null);
                }
            }
            private void Update_ViewModel_SyncStatusText(string obj, int phase)
            {
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj9, obj, null);
                }
            }
            private void Update_ViewModel_ConflictCount(int obj, int phase)
            {
                Update_MailClient_App_Ui_M_Positive_94056666(phase);
                Update_MailClient_App_Ui_M_ConflictText_94056666(phase);
            }
            private void Update_MailClient_App_Ui_M_Positive_94056666(int phase)
            {
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["MailClient_App_Ui_M_Positive_94056666"] = Invoke_MailClient_App_Ui_M_Positive_94056666;
                }
            }
            private void Update_ViewModel_IsSyncing(bool obj, int phase)
            {
                Update_MailClient_App_Ui_M_Visible_1096407126(phase);
            }
            private void Update_MailClient_App_Ui_M_Visible_1096407126(int phase)
            {
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["MailClient_App_Ui_M_Visible_1096407126"] = Invoke_MailClient_App_Ui_M_Visible_1096407126;
                }
            }
            private void Update_ViewModel_IsSyncProgressIndeterminate(bool obj, int phase)
            {
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_ProgressBar_IsIndeterminate(obj11, obj);
                }
            }
            private void Update_ViewModel_SyncProgress(double obj, int phase)
            {
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_RangeBase_Value(obj11, obj);
                }
            }
            private void Update_MailClient_App_Ui_M_ConflictText_94056666(int phase)
            {
                if ((phase & (NotPhased | DataChangedPhase | (1 << 0))) != 0)
                {
                    PendingFunctionBindings["MailClient_App_Ui_M_ConflictText_94056666"] = Invoke_MailClient_App_Ui_M_ConflictText_94056666;
                }
            }
            private void Update_ViewModel_DismissConflictsCommand(global::CommunityToolkit.Mvvm.Input.IAsyncRelayCommand obj, int phase)
            {
                if ((phase & (NotPhased | (1 << 0))) != 0)
                {
                    MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_Primitives_ButtonBase_Command(obj13, obj, null);
                }
            }
        }
    }
}

#pragma warning restore 1591
