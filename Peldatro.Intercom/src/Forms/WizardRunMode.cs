/*
 * Lists the three modes in which a wizard can be run.
 */
namespace Peldatro.Intercom.Forms
{
    public enum WizardRunMode
    {
        FirstRunWizard,
        ConnectionParamChangeWizard,
        AddIntercomWizard
    }
}
