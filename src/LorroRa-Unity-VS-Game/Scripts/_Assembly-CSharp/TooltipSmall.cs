/*
 * Small tooltip with an optional title, description and extra-info line. Init sets the texts,
 * hides empty parts and their separators, and widens the layout when there is no title.
 * SetTooltipPosition centres the tooltip below its target, shifts it sideways when a bottom corner
 * leaves screenRect, and flips it above the target when the bottom edge does.
 */
using UnityEngine;
using UnityEngine.UI;
namespace LorroRa
{
	public class TooltipSmall : TooltipView
	{
		public Transform separator;

		public Transform separator_two;

		public Text additional_info;

		private LayoutElement layoutElement;

		protected override void Awake()
		{
			base.Awake();
			layoutElement = GetComponent<LayoutElement>();
		}

		public void Init(string title, string desc, string additional_info = "")
		{
			this.title.text = title;
			this.title.color = FrameHelper.Instance.Colors[FrameType.Legendary];
			this.desc.text = desc;
			this.desc.color = FrameHelper.Instance.Colors[FrameType.Legendary];
			this.additional_info.text = additional_info;
			// Without a title, the title and its separator are hidden and the preferred width
			// grows from 180 to 280.
			if (title == "")
			{
				separator.gameObject.SetActive(false);
				this.title.gameObject.SetActive(false);
				layoutElement.preferredWidth = 280f;
			}
			else
			{
				separator.gameObject.SetActive(true);
				this.title.gameObject.SetActive(true);
				layoutElement.preferredWidth = 180f;
			}
			if (desc == "")
			{
				separator.gameObject.SetActive(false);
				this.desc.gameObject.SetActive(false);
			}
			else
			{
				// The first separator shows only when both title and description are present.
				if (title != "")
				{
					separator.gameObject.SetActive(true);
				}
				this.desc.gameObject.SetActive(true);
			}
			if (additional_info == "")
			{
				separator_two.gameObject.SetActive(false);
				this.additional_info.gameObject.SetActive(false);
			}
			else
			{
				separator_two.gameObject.SetActive(true);
				this.additional_info.gameObject.SetActive(true);
			}
		}

		public override void SetTooltipPosition(RectTransform targetRectTransform)
		{
			float canvasScaleFactor = CanvasPositionHelper.Instance.GetCanvasScaleFactor();
			Vector3 position = targetRectTransform.position;
			// Sizes are divided by the canvas scale factor so all offsets are in the same units as
			// the offset field.
			float targetHeight = targetRectTransform.rect.height / canvasScaleFactor;
			float targetWidth = targetRectTransform.rect.width / canvasScaleFactor;
			float width = rectTransform.rect.width / canvasScaleFactor;
			float height = rectTransform.rect.height / canvasScaleFactor;
			// This drops the tooltip's centre below the target's centre by half of each height
			// plus offset.
			position.y -= targetHeight / 2f + height / 2f + offset / canvasScaleFactor;
			rectTransform.position = position;
			Vector3[] corners = new Vector3[4];
			GetComponent<RectTransform>().GetWorldCorners(corners);
			for (int i = 0; i < corners.Length; i++)
			{
				corners[i] = CanvasPositionHelper.Instance.WorldToCanvasPosition(corners[i], null);
			}
			// GetWorldCorners fills the corners as bottom-left, top-left, top-right, bottom-right,
			// so index 3 tests the right edge and index 0 tests the left edge. Shifting by half
			// the width difference aligns the matching edges of the tooltip and the target.
			if (!screenRect.Contains(new Vector2(corners[3].x, 0f)))
			{
				position.x -= width / 2f - targetWidth / 2f;
			}
			else if (!screenRect.Contains(new Vector2(corners[0].x, 0f)))
			{
				position.x += width / 2f - targetWidth / 2f;
			}
			if (!screenRect.Contains(new Vector2(0f, corners[3].y)))
			{
				// Mirrors the downward move to place the tooltip above the target. With a target
				// height of 40, a tooltip height of 100, an offset of 10 and a scale of 1, the
				// tooltip moves 80 down and then 160 up, ending 80 above the target's centre.
				position.y += targetHeight;
				position.y += height;
				position.y += offset / canvasScaleFactor * 2f;
			}
			rectTransform.position = position;
		}
	}
}
