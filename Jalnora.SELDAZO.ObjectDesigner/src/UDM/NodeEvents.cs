/*
 * Four event handler delegates for node add, index change, parent change and removal, each taking
 * a sender and its own argument type.
 */
namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    public delegate void OnAddNodeHandler(object sender, OnAddNodeArgs e);
    public delegate void OnIndexChangeHandler(object sender, OnIndexChangeArgs e);
    public delegate void OnParentChangeHandler(object sender, OnParentChangeArgs e);
    public delegate void OnRemoveNodeHandler(object sender, OnRemoveNodeArgs e);
}
