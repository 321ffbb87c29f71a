/*
 * Draws a UI image only outside the area of its enclosing masks. When the image sits at stencil
 * depth above zero and has no active Mask of its own, it swaps in a stencil material that passes
 * only where the stencil does not match the depth bits, e.g. depth 2 gives pattern 3.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
namespace DOW{
public class InverseImage : Image
{
	public override Material GetModifiedMaterial(Material baseMaterial)
	{
		Material retmat = baseMaterial;
		if(m_ShouldRecalculateStencil)
		{
			var rootSortOverrideCanvas = MaskUtilities.FindRootSortOverrideCanvas(transform);
			m_StencilValue = maskable ? MaskUtilities.GetStencilDepth(transform, rootSortOverrideCanvas) : 0;
			m_ShouldRecalculateStencil = false;
		}

		// if we have a mask that also isnt a child
		var maskComponent = this.gameObject.GetComponent<Mask>();
		if (m_StencilValue > 0)
		{
			if (maskComponent == null || !maskComponent.IsActive())
			{
				var maskMat = StencilMaterial.Add(retmat, (1 << m_StencilValue)-1, StencilOp.Keep, 
				                                  CompareFunction.NotEqual, ColorWriteMask.All, (1<<m_StencilValue)-1, 0);
				// Release the previously built stencil material before keeping the new one, so
				// each rebuild does not leave one behind.
				StencilMaterial.Remove(m_MaskMaterial);
				m_MaskMaterial = maskMat;
				retmat = m_MaskMaterial;
			}
		}
		return retmat;
	}
}
}
