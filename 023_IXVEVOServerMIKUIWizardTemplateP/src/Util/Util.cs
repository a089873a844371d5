/*
 * The namespace ProgrammableKeyUI.cs imports. Nothing of it is used by the present files, so it holds no type.
 */
namespace IXVEVO.Server.MIK.UIWizardTemplate.ProgrammableKey.Util
{
}
