/*
 * Keeps a player frame in step with GamebookManager's character: portrait, name and title, rank,
 * stamina and gold. It listens to the manager's change events and to the inventory's stats update.
 * A stamina change also animates the bar. A FloatTween starts from the current fill toward the new
 * ratio and is advanced in Update, and its OnChange writes each value into the bar.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using LorroRa.Helpers;


namespace LorroRa{
    //pas de document lie a cette classe
    public class PlayerFrameView : MonoBehaviour
    {
        public Image portrait;
        public Text rank;
        public Text title;
        public Text stamina;
        public Image staminaBar;

        public Text gold;
	
        // CACHING
        GamebookManager gm;
        InventoryView inventory;

        [SerializeField]
        CharacterList charactersDB;

        //ANIMATION
        StringBuilder sb = new StringBuilder();
        FloatTween tween = new FloatTween();

        public void OnPlayerFrameClick()
        {
            StoryController.Instance.OnShowCharacterSheetButtonClick();
        }

     
        void Awake(){
            // The tween handler is attached once, before any stamina update can start a tween.
            tween.OnChange += OnChange;
        }

        void OnChange(float currentValue){
            staminaBar.fillAmount = currentValue;
        }

        void Start(){
            RefreshView();
        }
        
        void OnEnable()
        {
            // Managers are cached on enable, so OnDisable unsubscribes from the same instances.
            // Unity calls OnEnable before Start, so gm is already set when Start first refreshes
            // the view.
            gm = GamebookManager.Instance;
            inventory = InventoryController.Instance.inventory;
            gm.OnStaminaChange += UpdateStamina;
            gm.OnRankChange += UpdateRank;
            gm.OnMoneyChange += UpdateMoney;
            gm.OnProfessionChanged += UpdatePortrait;
            inventory.OnCharacterStatsUpdate += UpdateStamina;

        }

        void OnDisable()
        {
    
            gm.OnStaminaChange -= UpdateStamina;
            gm.OnRankChange -= UpdateRank;
            gm.OnMoneyChange -= UpdateMoney;
            gm.OnProfessionChanged -= UpdatePortrait;
            inventory.OnCharacterStatsUpdate -= UpdateStamina;
        }

        //ANIMATION FB
        void Update(){
	
            if (tween.tweening){
                tween.Loop();
            }
        }
    
        public void RefreshView()
        {
            UpdatePortrait();
            UpdateTitle();
            UpdateStamina();
            UpdateRank();
            UpdateMoney();
           
        }
    
        void UpdatePortrait() 
        {
            var portrait = charactersDB.FindPortraitByCharacter(gm.character);

            // A character without a portrait keeps the current sprite.
            if(portrait == null)
            {
                return;
            }
            this.portrait.overrideSprite = portrait;
            // The title depends on profession and rank, so portrait and rank changes both rebuild
            // it.
            UpdateTitle();
        }

        void UpdateRank()
        {
            rank.text = gm.character.rank.Value.ToString();
            UpdateTitle();
        }
    
        void UpdateStamina()
        {
            // sb is shared by the text builders and cleared before each use. The text reads like
            // 12/20.
            sb.Clear();
            sb.Append(gm.character.stamina.Value);
            sb.Append("/");
            sb.Append(gm.character.max_stamina.Value);
            stamina.text = sb.ToString();
            // Tweens the fill from its current amount to stamina over max stamina, over 0.6
            // seconds on an ease-in-out curve.
            tween.Tween(staminaBar.fillAmount, gm.character.stamina.Value/gm.character.max_stamina.Value, 0.6f, AnimationCurve.EaseInOut(0,0,1,1));
        }
        void UpdateTitle()
        {
            sb.Clear();
            // The title is the name, then Niveau and the rank, then the profession with its first
            // letter upper-cased.
            sb.Append(gm.character.name);
            sb.Append(", Niveau ");
            sb.Append(gm.character.rank.Value);
            sb.Append(" "); 
            
            sb.Append( TextHelper.FirstLetterToUpper(gm.character.profession.ToString()));
            title.text = sb.ToString();
        }

        void UpdateMoney(){
            gold.text = TextHelper.EchoMoney(gm.character.money);
        }
    }
}
