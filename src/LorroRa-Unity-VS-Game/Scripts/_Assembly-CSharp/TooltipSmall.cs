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
			if (title == "")
			{
				separator.gameObject.SetActive(value: false);
				this.title.gameObject.SetActive(value: false);
				layoutElement.preferredWidth = 280f;
			}
			else
			{
				separator.gameObject.SetActive(value: true);
				this.title.gameObject.SetActive(value: true);
				layoutElement.preferredWidth = 180f;
			}
			if (desc == "")
			{
				separator.gameObject.SetActive(value: false);
				this.desc.gameObject.SetActive(value: false);
			}
			else
			{
				if (title != "")
				{
					separator.gameObject.SetActive(value: true);
				}
				this.desc.gameObject.SetActive(value: true);
			}
			if (additional_info == "")
			{
				separator_two.gameObject.SetActive(value: false);
				this.additional_info.gameObject.SetActive(value: false);
			}
			else
			{
				separator_two.gameObject.SetActive(value: true);
				this.additional_info.gameObject.SetActive(value: true);
			}
		}

		public override void SetTooltipPosition(RectTransform targetRectTransform)
		{
			float canvasScaleFactor = CanvasPositionHelper.Instance.GetCanvasScaleFactor();
			Vector3 position = targetRectTransform.position;
			float num = targetRectTransform.rect.height / canvasScaleFactor;
			float num2 = targetRectTransform.rect.width / canvasScaleFactor;
			float num3 = rectTransform.rect.width / canvasScaleFactor;
			float num4 = rectTransform.rect.height / canvasScaleFactor;
			position.y -= num / 2f + num4 / 2f + offset / canvasScaleFactor;
			rectTransform.position = position;
			Vector3[] array = new Vector3[4];
			GetComponent<RectTransform>().GetWorldCorners(array);
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = CanvasPositionHelper.Instance.WorldToCanvasPosition(array[i], null);
			}
			if (!screenRect.Contains(new Vector2(array[3].x, 0f)))
			{
				position.x -= num3 / 2f - num2 / 2f;
			}
			else if (!screenRect.Contains(new Vector2(array[0].x, 0f)))
			{
				position.x += num3 / 2f - num2 / 2f;
			}
			if (!screenRect.Contains(new Vector2(0f, array[3].y)))
			{
				position.y += num;
				position.y += num4;
				position.y += offset / canvasScaleFactor * 2f;
			}
			rectTransform.position = position;
		}
	}
}
