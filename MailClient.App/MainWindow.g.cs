#pragma warning disable 1591

namespace MailClient.App
{
    /// <summary>
    /// MainWindow.
    /// </summary>
    public sealed partial class MainWindow : global::Microsoft.UI.Xaml.Window, global::Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private partial class MainWindow_obj88_Bindings: global::Microsoft.UI.Xaml.IDataTemplateExtension, global::Microsoft.UI.Xaml.Markup.IDataTemplateComponent, global::Microsoft.UI.Xaml.Markup.IComponentConnector, IMainWindow_Bindings
        {
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Invoke_MailClient_App_Ui_M_Visible_3059396314(int phase)
            {
                if(!TryGet_HasPendingChanges(out var value))
                {
                    return;
                }
                var convertedValue = global::MailClient.App.Ui.Visible(value);
                if((phase & (NOT_PHASED | DATA_CHANGED | 
                    (1 << 0))) != 0)
                {
                    global::MailClient.App.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj93, convertedValue);
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Invoke_MailClient_App_Ui_M_Visible_1259548156(int phase)
            {
                if(!TryGet_HasAttachments(out var value))
                {
                    return;
                }
                var convertedValue = global::MailClient.App.Ui.Visible(value);
                if((phase & (NOT_PHASED | 
                    (1 << 0))) != 0)
                {
                    global::MailClient.App.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj94, convertedValue);
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Invoke_MailClient_App_Ui_M_Visible_3834897888(int phase)
            {
                if(!TryGet_IsFlagged(out var value))
                {
                    return;
                }
                var convertedValue = global::MailClient.App.Ui.Visible(value);
                if((phase & (NOT_PHASED | DATA_CHANGED | 
                    (1 << 0))) != 0)
                {
                    global::MailClient.App.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_UIElement_Visibility(obj95, convertedValue);
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void CompleteUpdate(int phase)
            {
                // Invoke the function updates that were scheduled.
                global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate> functions = PendingFunctionBindings;
                PendingFunctionBindings = new global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate>();
                foreach (InvokeFunctionDelegate i in functions.Values)
                {
                    i(phase);
                }
            }

            // Update_ implements the general update method that is used in the generated code by
            // the change notification code to update the value for properties with {x:Bind}.
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_(global::MailClient.Presentation.ViewModels.MessageItemViewModel obj, int phase)
            {
                this.bindingsTracking.UpdateChildListeners_(obj);
                if(obj != null)
                {
                    if((phase & (NOT_PHASED | DATA_CHANGED | 
                        (1 << 0))) != 0)
                    {
                        Update_AutomationName(obj.AutomationName, phase);
                        Update_IsRead(obj.IsRead, phase);
                    }
                    if((phase & (NOT_PHASED | 
                        (1 << 0))) != 0)
                    {
                        Update_Subject(obj.Subject, phase);
                        Update_Preview(obj.Preview, phase);
                        Update_Sender(obj.Sender, phase);
                    }
                    if((phase & (NOT_PHASED | DATA_CHANGED | 
                        (1 << 0))) != 0)
                    {
                        Update_HasPendingChanges(obj.HasPendingChanges, phase);
                    }
                    if((phase & (NOT_PHASED | 
                        (1 << 0))) != 0)
                    {
                        Update_HasAttachments(obj.HasAttachments, phase);
                    }
                    if((phase & (NOT_PHASED | DATA_CHANGED | 
                        (1 << 0))) != 0)
                    {
                        Update_IsFlagged(obj.IsFlagged, phase);
                    }
                    if((phase & (NOT_PHASED | 
                        (1 << 0))) != 0)
                    {
                        Update_DateText(obj.DateText, phase);
                        Update_SenderInitial(obj.SenderInitial, phase);
                    }
                }
                Update_MailClient_App_Ui_M_Collapsed_1756248146(phase);
                Update_MailClient_App_Ui_M_Weight_1756248146(phase);
                Update_MailClient_App_Ui_M_Visible_3059396314(phase);
                Update_MailClient_App_Ui_M_Visible_1259548156(phase);
                Update_MailClient_App_Ui_M_Visible_3834897888(phase);

                CompleteUpdate(phase);
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_AutomationName(string obj, int phase)
            {

                if((phase & (NOT_PHASED | DATA_CHANGED | 
                    (1 << 0))) != 0)
                {
                    if (obj88.Target is global::Microsoft.UI.Xaml.Controls.Grid element88)
                    {
                        global::MailClient.App.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Automation_AutomationProperties_Name(element88, obj, null);
                    }
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_IsRead(bool obj, int phase)
            {

                    Update_MailClient_App_Ui_M_Collapsed_1756248146(phase);
                    Update_MailClient_App_Ui_M_Weight_1756248146(phase);
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_MailClient_App_Ui_M_Collapsed_1756248146(int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | 
                    (1 << 0))) != 0)
                {
                    PendingFunctionBindings["MailClient_App_Ui_M_Collapsed_1756248146"] = this.Invoke_MailClient_App_Ui_M_Collapsed_1756248146;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_Subject(string obj, int phase)
            {

                if((phase & (NOT_PHASED | 
                    (1 << 0))) != 0)
                {
                    global::MailClient.App.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj90, obj, null);
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_MailClient_App_Ui_M_Weight_1756248146(int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | 
                    (1 << 0))) != 0)
                {
                    PendingFunctionBindings["MailClient_App_Ui_M_Weight_1756248146"] = this.Invoke_MailClient_App_Ui_M_Weight_1756248146;
                    PendingFunctionBindings["MailClient_App_Ui_M_Weight_1756248146"] = this.Invoke_MailClient_App_Ui_M_Weight_1756248146;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_Preview(string obj, int phase)
            {

                if((phase & (NOT_PHASED | 
                    (1 << 0))) != 0)
                {
                    global::MailClient.App.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj91, obj, null);
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_Sender(string obj, int phase)
            {

                if((phase & (NOT_PHASED | 
                    (1 << 0))) != 0)
                {
                    global::MailClient.App.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj92, obj, null);
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_HasPendingChanges(bool obj, int phase)
            {

                    Update_MailClient_App_Ui_M_Visible_3059396314(phase);
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_MailClient_App_Ui_M_Visible_3059396314(int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | 
                    (1 << 0))) != 0)
                {
                    PendingFunctionBindings["MailClient_App_Ui_M_Visible_3059396314"] = this.Invoke_MailClient_App_Ui_M_Visible_3059396314;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_HasAttachments(bool obj, int phase)
            {

                    Update_MailClient_App_Ui_M_Visible_1259548156(phase);
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_MailClient_App_Ui_M_Visible_1259548156(int phase)
            {
                if((phase & (NOT_PHASED | 
                    (1 << 0))) != 0)
                {
                    PendingFunctionBindings["MailClient_App_Ui_M_Visible_1259548156"] = this.Invoke_MailClient_App_Ui_M_Visible_1259548156;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_IsFlagged(bool obj, int phase)
            {

                    Update_MailClient_App_Ui_M_Visible_3834897888(phase);
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_MailClient_App_Ui_M_Visible_3834897888(int phase)
            {
                if((phase & (NOT_PHASED | DATA_CHANGED | 
                    (1 << 0))) != 0)
                {
                    PendingFunctionBindings["MailClient_App_Ui_M_Visible_3834897888"] = this.Invoke_MailClient_App_Ui_M_Visible_3834897888;
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_DateText(string obj, int phase)
            {

                if((phase & (NOT_PHASED | 
                    (1 << 0))) != 0)
                {
                    global::MailClient.App.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj96, obj, null);
                }
            }
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void Update_SenderInitial(string obj, int phase)
            {

                if((phase & (NOT_PHASED | 
                    (1 << 0))) != 0)
                {
                    global::MailClient.App.MainWindow.XamlBindingSetters.Set_Microsoft_UI_Xaml_Controls_TextBlock_Text(obj97, obj, null);
                }
            }
        
            /// <summary>
            /// MainWindow_obj88_BindingsTracking
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private class MainWindow_obj88_BindingsTracking
            {
                [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                private global::System.WeakReference<MainWindow_obj88_Bindings> weakRefToBindingObj; 

                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public MainWindow_obj88_BindingsTracking(MainWindow_obj88_Bindings obj) 
                {
                    weakRefToBindingObj = new global::System.WeakReference<MainWindow_obj88_Bindings>(obj);
                }

                [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public MainWindow_obj88_Bindings TryGetBindingObject()
                {
                    MainWindow_obj88_Bindings bindingObject = null;
                    if (weakRefToBindingObj != null)
                    {
                        weakRefToBindingObj.TryGetTarget(out bindingObject);
                        if (bindingObject == null)
                        {
                            weakRefToBindingObj = null;
                            ReleaseAllListeners();
                        }
                    }
                    return bindingObject;
                }

                [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public void ReleaseAllListeners()
                {
                    UpdateChildListeners_(null);
                }

                [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public void PropertyChanged_(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
                {
                    MainWindow_obj88_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        string propName = e.PropertyName;
                        var senderAsType = sender as global::MailClient.Presentation.ViewModels.MessageItemViewModel;
                        if (string.IsNullOrEmpty(propName))
                        {
                            if (senderAsType != null)
                            {
                                bindings.Update_AutomationName(senderAsType.AutomationName, DATA_CHANGED);
                                bindings.Update_IsRead(senderAsType.IsRead, DATA_CHANGED);
                                bindings.Update_HasPendingChanges(senderAsType.HasPendingChanges, DATA_CHANGED);
                                bindings.Update_IsFlagged(senderAsType.IsFlagged, DATA_CHANGED);
                            }
                        }
                        else
                        {
                        switch (propName)
                        {
                            case "AutomationName":
                            {
                                if (senderAsType != null)
                                {
                                    bindings.Update_AutomationName(senderAsType.AutomationName, DATA_CHANGED);
                                }
                            }
                            break;
                            case "IsRead":
                            {
                                if (senderAsType != null)
                                {
                                    bindings.Update_IsRead(senderAsType.IsRead, DATA_CHANGED);
                                }
                            }
                            break;
                            case "HasPendingChanges":
                            {
                                if (senderAsType != null)
                                {
                                    bindings.Update_HasPendingChanges(senderAsType.HasPendingChanges, DATA_CHANGED);
                                }
                            }
                            break;
                            case "IsFlagged":
                            {
                                if (senderAsType != null)
                                {
                                    bindings.Update_IsFlagged(senderAsType.IsFlagged, DATA_CHANGED);
                                }
                            }
                            break;
                            default:
                            break;
                        }
                        }
                        bindings.CompleteUpdate(DATA_CHANGED);
                    }
                }
                

                [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                public void UpdateChildListeners_(global::MailClient.Presentation.ViewModels.MessageItemViewModel obj)
                {
                    // This is the tracking code for when the data context has
                    // multiple property paths referencing the data context 
                    // (e.g. 'Path=Movie.Name' and 'Path=Movie.Year')
                    MainWindow_obj88_Bindings bindings = TryGetBindingObject();
                    if (bindings != null)
                    {
                        // Remove old handler (if any)
                        if (bindings.dataRoot != null)
                        {
                            ((global::System.ComponentModel.INotifyPropertyChanged) bindings.dataRoot).PropertyChanged -= PropertyChanged_;
                        }

                        // Attach new handler
                        if (obj != null)
                        {
                            bindings.dataRoot = obj;
                            ((global::System.ComponentModel.INotifyPropertyChanged) obj).PropertyChanged += PropertyChanged_;
                        }
                    }
                }
                
            }
        
            private delegate void InvokeFunctionDelegate(int phase);
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::WinRT.WinRTRuntimeClassNameAttribute("Microsoft.UI.Xaml.Markup.IComponentConnector")]
        [global::WinRT.WinRTExposedTypeAttribute(typeof(WinRT.PelleViaVtableClasses.MailClient_App_MainWindow_MainWindow_obj1_BindingsWinRTTypeDetails))]
        private partial class MainWindow_obj1_Bindings: global::Microsoft.UI.Xaml.Markup.IComponentConnector, IMainWindow_Bindings
        {
            /// <summary>
            /// Attach field
            /// </summary>
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj8;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj9;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj10;
            private global::Microsoft.UI.Xaml.Controls.ProgressBar obj11;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj12;
            private global::Microsoft.UI.Xaml.Controls.HyperlinkButton obj13;
            private global::Microsoft.UI.Xaml.Controls.Button obj14;
            private global::Microsoft.UI.Xaml.Controls.Grid obj17;
            private global::Microsoft.UI.Xaml.Controls.Button obj19;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj24;
            private global::Microsoft.UI.Xaml.Controls.InfoBar obj25;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj26;
            private global::Microsoft.UI.Xaml.Controls.ItemsControl obj27;
            private global::Microsoft.UI.Xaml.Controls.Border obj28;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj29;
            private global::Microsoft.UI.Xaml.Controls.ProgressRing obj30;
            private global::Microsoft.UI.Xaml.Controls.FontIcon obj31;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj32;
            private global::Microsoft.UI.Xaml.Controls.FontIcon obj33;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj34;
            private global::Microsoft.UI.Xaml.Controls.WebView2 obj35;
            private global::Microsoft.UI.Xaml.Controls.ScrollViewer obj36;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj37;
            private global::Microsoft.UI.Xaml.Controls.InfoBar obj46;
            private global::Microsoft.UI.Xaml.Controls.ProgressBar obj47;
            private global::Microsoft.UI.Xaml.Controls.Border obj48;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj49;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj50;
            private global::Microsoft.UI.Xaml.Controls.Button obj51;
            private global::Microsoft.UI.Xaml.Controls.Button obj52;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj54;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj55;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj56;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj57;
            private global::Microsoft.UI.Xaml.Controls.AppBarButton obj59;
            private global::Microsoft.UI.Xaml.Controls.AppBarButton obj60;
            private global::Microsoft.UI.Xaml.Controls.AppBarButton obj61;
            private global::Microsoft.UI.Xaml.Controls.AppBarButton obj62;
            private global::Microsoft.UI.Xaml.Controls.AppBarButton obj63;
            private global::Microsoft.UI.Xaml.Controls.AppBarButton obj64;
            private global::Microsoft.UI.Xaml.Controls.AppBarButton obj65;
            private global::Microsoft.UI.Xaml.Controls.AppBarButton obj67;
            private global::Microsoft.UI.Xaml.Controls.AppBarButton obj68;
            private global::Microsoft.UI.Xaml.Controls.InfoBar obj69;
            private global::Microsoft.UI.Xaml.Controls.ListView obj70;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj71;
            private global::Microsoft.UI.Xaml.Controls.StackPanel obj72;
            private global::Microsoft.UI.Xaml.Controls.ListView obj73;
            private global::Microsoft.UI.Xaml.Controls.FontIcon obj81;
            private global::Microsoft.UI.Xaml.Controls.FontIcon obj82;
            private global::Microsoft.UI.Xaml.Controls.FontIcon obj83;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj84;
            private global::Microsoft.UI.Xaml.Controls.Button obj85;
            private global::Microsoft.UI.Xaml.Controls.Button obj98;
            private global::Microsoft.UI.Xaml.Controls.TextBlock obj99;
            private global::Microsoft.UI.Xaml.Controls.Button obj100;
            private global::Microsoft.UI.Xaml.Controls.Button obj101;
            private global::Microsoft.UI.Xaml.Controls.AutoSuggestBox obj102;
            private global::Microsoft.UI.Xaml.Controls.Button obj103;
            private global::Microsoft.UI.Xaml.Controls.Border obj104;
            private MainWindow_obj1_Bindings.
#nullable enable
MainWindow_obj1_BindingsTracking
#nullable disable
 bindingsTracking;
            
            private global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate> PendingFunctionBindings = new global::System.Collections.Generic.Dictionary<string, InvokeFunctionDelegate>();
            private MainWindow dataRoot;
            
            private bool initialized;
            
            private const int NOT_PHASED = (1 << 31);
            
            private const int DATA_CHANGED = (1 << 30);

            public MainWindow_obj1_Bindings()
            {
                this.bindingsTracking = new MainWindow_obj1_BindingsTracking(this);
            }
        
            /// <summary>
            /// Connect implementation.
            /// </summary>
            /// <param name="connectionId">Connection Id for compiler generated connect.</param>
            /// <param name="target">Target object for compiler generated connect.</param>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Connect(int connectionId, object target)
            {
                switch(connectionId)
                {
                    case 8:
                    {
                        this.obj8 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 9:
                    {
                        this.obj9 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 10:
                    {
                        this.obj10 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    }
                    break;
                    case 11:
                    {
                        this.obj11 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>(target);
                    }
                    break;
                    case 12:
                    {
                        this.obj12 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 13:
                    {
                        this.obj13 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.HyperlinkButton>(target);
                    }
                    break;
                    case 14:
                    {
                        this.obj14 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    }
                    break;
                    case 17:
                    {
                        this.obj17 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Grid>(target);
                    }
                    break;
                    case 19:
                    {
                        this.obj19 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    }
                    break;
                    case 24:
                    {
                        this.obj24 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    }
                    break;
                    case 25:
                    {
                        this.obj25 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.InfoBar>(target);
                    }
                    break;
                    case 26:
                    {
                        this.obj26 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    }
                    break;
                    case 27:
                    {
                        this.obj27 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ItemsControl>(target);
                    }
                    break;
                    case 28:
                    {
                        this.obj28 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                    }
                    break;
                    case 29:
                    {
                        this.obj29 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    }
                    break;
                    case 30:
                    {
                        this.obj30 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressRing>(target);
                    }
                    break;
                    case 31:
                    {
                        this.obj31 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.FontIcon>(target);
                    }
                    break;
                    case 32:
                    {
                        this.obj32 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 33:
                    {
                        this.obj33 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.FontIcon>(target);
                    }
                    break;
                    case 34:
                    {
                        this.obj34 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 35:
                    {
                        this.obj35 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.WebView2>(target);
                    }
                    break;
                    case 36:
                    {
                        this.obj36 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ScrollViewer>(target);
                    }
                    break;
                    case 37:
                    {
                        this.obj37 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 46:
                    {
                        this.obj46 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.InfoBar>(target);
                    }
                    break;
                    case 47:
                    {
                        this.obj47 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ProgressBar>(target);
                    }
                    break;
                    case 48:
                    {
                        this.obj48 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                    }
                    break;
                    case 49:
                    {
                        this.obj49 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 50:
                    {
                        this.obj50 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 51:
                    {
                        this.obj51 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    }
                    break;
                    case 52:
                    {
                        this.obj52 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    }
                    break;
                    case 54:
                    {
                        this.obj54 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 55:
                    {
                        this.obj55 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 56:
                    {
                        this.obj56 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 57:
                    {
                        this.obj57 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 59:
                    {
                        this.obj59 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>(target);
                    }
                    break;
                    case 60:
                    {
                        this.obj60 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>(target);
                    }
                    break;
                    case 61:
                    {
                        this.obj61 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>(target);
                    }
                    break;
                    case 62:
                    {
                        this.obj62 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>(target);
                    }
                    break;
                    case 63:
                    {
                        this.obj63 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>(target);
                    }
                    break;
                    case 64:
                    {
                        this.obj64 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>(target);
                    }
                    break;
                    case 65:
                    {
                        this.obj65 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>(target);
                    }
                    break;
                    case 67:
                    {
                        this.obj67 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>(target);
                    }
                    break;
                    case 68:
                    {
                        this.obj68 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AppBarButton>(target);
                    }
                    break;
                    case 69:
                    {
                        this.obj69 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.InfoBar>(target);
                    }
                    break;
                    case 70:
                    {
                        this.obj70 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                    }
                    break;
                    case 71:
                    {
                        this.obj71 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    }
                    break;
                    case 72:
                    {
                        this.obj72 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.StackPanel>(target);
                    }
                    break;
                    case 73:
                    {
                        this.obj73 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.ListView>(target);
                    }
                    break;
                    case 81:
                    {
                        this.obj81 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.FontIcon>(target);
                    }
                    break;
                    case 82:
                    {
                        this.obj82 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.FontIcon>(target);
                    }
                    break;
                    case 83:
                    {
                        this.obj83 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.FontIcon>(target);
                    }
                    break;
                    case 84:
                    {
                        this.obj84 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 85:
                    {
                        this.obj85 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    }
                    break;
                    case 98:
                    {
                        this.obj98 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    }
                    break;
                    case 99:
                    {
                        this.obj99 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.TextBlock>(target);
                    }
                    break;
                    case 100:
                    {
                        this.obj100 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    }
                    break;
                    case 101:
                    {
                        this.obj101 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    }
                    break;
                    case 102:
                    {
                        this.obj102 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.AutoSuggestBox>(target);
                        this.bindingsTracking.RegisterTwoWayListener_102(this.obj102);
                    }
                    break;
                    case 103:
                    {
                        this.obj103 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Button>(target);
                    }
                    break;
                    case 104:
                    {
                        this.obj104 = global::WinRT.CastExtensions.As<global::Microsoft.UI.Xaml.Controls.Border>(target);
                    }
                    break;
                    default:
                        break;
                }
            }
        
            /// <summary>
            /// GetBindingConnector(int connectionId, object target)
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::Microsoft.UI.Xaml.Markup.IComponentConnector GetBindingConnector(int connectionId, object target)
            {
                global::Microsoft.UI.Xaml.Markup.IComponentConnector returnValue = null;
                return returnValue;
            }
        
            /// <summary>
            /// Initialize() method from the IBindableComponent2 interface.
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Initialize()
            {
                if (!this.initialized)
                {
                    Update();
                }
            }

            /// <summary>
            /// Update() method from the IBindableComponent interface.
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Update()
            {
                Update_(this.dataRoot, NOT_PHASED);
                this.initialized = true;
            }
    
            // `Bindings.StopTracking` method
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void StopTracking()
            {
                bindingsTracking.ReleaseAllListeners();
                this.initialized = false;
            }

            /// <summary>
            /// DisconnectUnloadedObject(int connectionId) method from the Activatable
            /// XAML class factory.
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void DisconnectUnloadedObject(int connectionId)
            {
                throw new global::System.ArgumentException("No unloadable elements to disconnect.");
            }
        
            /// <summary>
            /// Set a new Data Root with bindings
            /// </summary>
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool SetDataRoot(object newDataRoot)
            {
                bindingsTracking.ReleaseAllListeners();
                if (newDataRoot != null)
                {
                    this.dataRoot = global::WinRT.CastExtensions.As<global::MailClient.App.MainWindow>(newDataRoot);
                    return true;
                }
                return false;
            }
        
            // Window event activated callback method
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Activated(object obj, global::Microsoft.UI.Xaml.WindowActivatedEventArgs data)
            {
                this.Initialize();
            }
            // Element loading event handler
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2506")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void Loading(global::Microsoft.UI.Xaml.FrameworkElement src, object data)
            {
                this.Initialize();
            }
                private bool TryGet_ViewModel_ConflictCount(out int val)
                {
                    if(TryGet_ViewModel(out var nonnullVal0) && nonnullVal0 is not null)
                    {
                        val = (int)nonnullVal0.ConflictCount;
                        return true;
                    }
                    val = (int)0;
                    return false;
                }
                private bool TryGet_ViewModel(out global::MailClient.Presentation.ViewModels.ShellViewModel val)
                {
                    if(this.TryGet_(out var nonnullVal0) && nonnullVal0 is not null)
                    {
                        val = (global::MailClient.Presentation.ViewModels.ShellViewModel)nonnullVal0.
#nullable enable
ViewModel
#nullable disable
;
                        return true;
                    }
                    val = null;
                    return false;
                }
                private bool TryGet_(out global::MailClient.App.MainWindow val)
                {
                    val = (global::MailClient.App.MainWindow)this.dataRoot;
                    return true;
                }
                private bool TryGet_ViewModel_IsSyncing(out bool val)
                {
                    if(TryGet_ViewModel(out var nonnullVal0) && nonnullVal0 is not null)
                    {
                        val = nonnullVal0.
#nullable enable
IsSyncing
#nullable disable
;
                        return true;
                    }
                    val = (bool)false;
                    return false;
                }
                private bool TryGet_ViewModel_ShowNoAccounts(out bool val)
                {
                    if(TryGet_ViewModel(out var nonnullVal0) && nonnullVal0 is not null)
                    {
                        val = nonnullVal0.
#nullable enable
ShowNoAccounts
#nullable disable
;
                        return true;
                    }
                    val = (bool)false;
                    return false;
                }
                private bool TryGet_Reader_HasMessage(out bool val)
                {
                    if(TryGet_Reader(out var nonnullVal0) && nonnullVal0 is not null)
                    {
                        val = (bool)nonnullVal0.
#nullable enable
HasMessage
#nullable disable
;
                        return true;
                    }
                    val = (bool)false;
                    return false;
                }
                private bool TryGet_Reader(out global::MailClient.Presentation.ViewModels.MessageReaderViewModel val)
                {
                    if(this.TryGet_(out var nonnullVal0) && nonnullVal0 is not null)
                    {
                        val = (global::MailClient.Presentation.ViewModels.MessageReaderViewModel)nonnullVal0.
#nullable enable
Reader
#nullable disable
;
                        return true;
                    }
                    val = null;
                    return false;
                }
                private bool TryGet_Reader_BlockedImagesCount(out int val)
                {
                    if(TryGet_Reader(out var nonnullVal0) && nonnullVal0 is not null)
                    {
                        val = (int)nonnullVal0.
#nullable enable
BlockedImagesCount
#nullable disable
;
                        return true;
                    }
                    val = (int)0;
                    return false;
                }
        }
    }
}

#pragma warning restore 1591
