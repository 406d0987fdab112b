/*
 * Runs a room's normal operating state. Each frame it pays silver on a fixed interval and rolls
 * for new customer orders on a second interval. It hands control to the complaint state once
 * orders reach the room's maximum, and to the idle state when the room's level is zero. Both
 * timers keep their overshoot after firing, so payouts and order checks stay on schedule across
 * uneven frames. Between payouts the coin slider either fills with progress or, for intervals of
 * one second or less, stays full and pulses its color.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RoomNormalState : RoomStateMachine
{
	/// <summary>
	/// Seconds gathered toward the next silver payout; after a payout only the overshoot remains.
	/// </summary>
	private float accCubeTime;
	/// <summary>
	/// Seconds gathered toward the next order roll, kept the same way as the payout timer.
	/// </summary>
	private float accOrderTime;
	/// <summary>
	/// Phase of the slider color pulse, held in the range 0 to under 1 second; reset to 0 on each
	/// payout and whenever the slider shows plain progress.
	/// </summary>
	private float accDeltaTime;

	public RoomNormalState() : base()
	{
	}
	
	// 초기화.
	public override void Enter()
	{
		// 상태 초기화.
		this.m_currTime = 0;
		
		this.m_owner.floorCover.gameObject.SetActive(false);
		this.m_owner.floorImage.gameObject.SetActive(true);
		
		// Both timers restart on every entry, so a room that comes back to this state begins a
		// full interval.
		this.accCubeTime = 0;
		this.accOrderTime = 0;
		RoomData roomData = this.m_owner.GetRoomData();
		this.m_owner.sliderOrder.value = roomData.currentOrderCount;
		// A room that is already full on entry goes straight to the complaint state; the nested
		// SetState leaves that state current.
		if (roomData.currentOrderCount >= roomData.roomConceptData.maximumOrderCount_) 
		{
			this.m_owner.SetState(RoomStateIndex.Complain);
		}
	}
	/// <summary>
	/// The pulse may leave the fill color mid-blend, so leaving the state restores the normal
	/// color.
	/// </summary>
	public override void Exit()
	{
		this.m_owner.sliderCoinMaking.GetComponentInChildren<Image>().color = this.m_owner.sliderNormalColor;
	}
	
	// 데이터 갱신.
	public override void UpdateFrame()
	{
		// A level-0 room earns nothing and takes no orders, so it drops to idle before either
		// update runs.
		if (this.m_owner.GetRoomData().level == 0)
		{
			this.m_owner.SetState(RoomStateIndex.Idle);
			return;
		}

		this.UpdateSilver();
		this.UpdateOrder();
	}
	
	//--------------------------------------------------------------------------------- <Internal Functions>
	
	// 재화 갱신.
	private void UpdateSilver()
	{	
		RoomData roomData = this.m_owner.GetRoomData();
		
		this.accCubeTime += Time.deltaTime;
		float roomCubeTime = roomData.silverIncomeFrequency;
		// With an interval of 3 and 3.02 seconds gathered, one payout is made and 0.02 carries
		// over; at most one payout happens per frame.
		if (this.accCubeTime >= roomCubeTime)
		{
			// 수익 재화 추가.
			GenericSingleton<GameManager>.instance.userData.AddTotalSilver(roomData.silverIncomePerFrequency);			
			this.accCubeTime -= roomCubeTime;
			this.accDeltaTime = 0f;
			///////////////////////////////////////////// 기능 구현, 작은 코인 animation 통과하는 에니메이션 재생
			Room room = this.m_owner;
			// The silver is already added above, so an inactive room still earns but plays no
			// animation.
			if (room.gameObject.activeInHierarchy == true)
			{
				// 코인 애니매이션.
				GameObject goCoinAnimation = GameObject.Instantiate(room.coinAnimation);
				Transform parent = room.gameObject.transform.Find("Inside_State/PartTimer_Sit");
				goCoinAnimation.transform.SetParent(parent);
				goCoinAnimation.transform.position = parent.position;
				goCoinAnimation.transform.rotation = parent.rotation;
				// The animation object removes itself 1.5 seconds after it is created.
				GameObject.Destroy(goCoinAnimation, 1.5f);
				Animator animator = goCoinAnimation.transform.Find("CoinFx_Ani").GetComponent<Animator>();
				animator.SetBool("isGold", false);
				animator.SetBool("isFame", false);
				animator.SetBool("isCube", true);
				goCoinAnimation.transform.Find("CoinFx_Ani/CoinFx_Score").GetComponent<Text>().text = roomData.silverIncomePerFrequency.ToString(GenericSingleton<GameSetting>.instance.symbolOfNumbers, GenericSingleton<GameSetting>.instance.radixCount, GenericSingleton<GameSetting>.instance.displaySymbolCount, GenericSingleton<GameSetting>.instance.fractionalPartCount);
			}
			


		}
		else
		{
			// 바뀐거 없음가정.

			Slider slider = this.m_owner.sliderCoinMaking;
			// Interval of 1 second or less: the slider stays full and the color pulses once per
			// second. At phase 0.25 the color is halfway from normal to highlight; at 0.75 it is
			// halfway back.
			if (roomCubeTime <= 1f)
			{
				this.accDeltaTime += Time.deltaTime;
				this.accDeltaTime %= 1f;
				
				bool isNormal = this.accDeltaTime < 0.5f;
				slider.value = slider.maxValue;
				Image image = slider.GetComponentInChildren<Image>();
				if (isNormal == true)
				{
					image.color = Color32.Lerp(this.m_owner.sliderNormalColor, this.m_owner.sliderHighlightColor, this.accDeltaTime * 2f);
				}
				else
				{
					image.color = Color32.Lerp(this.m_owner.sliderHighlightColor, this.m_owner.sliderNormalColor, (this.accDeltaTime-0.5f) * 2f);
				}
			}
			else
			{
                
				// Longer intervals: the slider runs from 0 to the interval and shows the time
				// gathered so far.
				this.accDeltaTime = 0f;
				slider.GetComponentInChildren<Image>().color = this.m_owner.sliderNormalColor;
				slider.minValue = 0f;
				slider.maxValue = roomCubeTime;
				slider.value = this.accCubeTime;
			}
		}	
	}
	
	private void UpdateOrder()
	{
		RoomData roomData = this.m_owner.GetRoomData();
		
		this.accOrderTime += Time.deltaTime;
		float roomOrderTime = roomData.roomConceptData.orderOutputFrequency_;
		// The roll treats orderOutputRate as a percent. At a rate of 30 it passes when
		// Random.value times 100 is below 30, about 30% of rolls.
		if (this.accOrderTime >= roomOrderTime)
		{
			// 주문서 생김.
			if (roomData.orderOutputRate > UnityEngine.Random.value * 100.0f)
			{
				if (roomData.currentOrderCount < roomData.roomConceptData.maximumOrderCount_)
				{
					// The new count is saved and shown before the full check, so the order that
					// fills the room is stored.
					roomData.currentOrderCount += 1;

					// 주문서 생기면 데이터 갱신 및 UI 갱신.
					GenericSingleton<DataController>.instance.SaveRoomData(roomData);
					this.m_owner.UpdateOrderDisplay();
					if (roomData.currentOrderCount == roomData.roomConceptData.maximumOrderCount_) 
					{
						this.m_owner.SetState(RoomStateIndex.Complain);
					}
				}
				else
				{
					// The room is already at its maximum, so a passing roll only switches to
					// complaint.
					this.m_owner.SetState(RoomStateIndex.Complain);
				}
			}
		
			// The interval is used up whether or not the roll passed.
			this.accOrderTime -= roomOrderTime;
		}
	}
	
	//--------------------------------------------------------------------------------- </Internal Functions>
}
