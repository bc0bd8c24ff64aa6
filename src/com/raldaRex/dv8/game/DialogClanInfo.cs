/*
 * Shows a clan's details and member list, and lets the player join, leave, edit or disband it.
 * Data arrives either through Open, when it already holds members, or through clan events. Both
 * store it in _clanData and redraw everything through UpdateDetails. UpdateDetails chooses the
 * visible action buttons from the player's relation to the clan and rebuilds the member rows with
 * the leader first. Editing happens in an embedded ClanEditUI shown through creationToggle, and
 * every redraw hides it again.
 */
namespace com.raldaRex.dv8.game
{
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using UnityEngine;
using UnityEngine.UI;

public class DialogClanInfo : DialogBaseUI
{
	private void Awake()
	{
		gameObject.SetActive(false);
		SetCloseDetector();

		// Puts the embedded editor in edit mode. Its icon screen events hide and restore the back
		// button.
		creationUI.SetEditState();
		creationUI.OnShowIconScreen += OnShowIconScreen;
		creationUI.OnHideIconScreen += OnHideIconScreen;

		_items = new List<ClanMemberItem>();

		Langify(titleText, "uiClanInfoTitle");
		Langify(joinButtonText, "uiClanJoinText");
		Langify(leaveButtonText, "uiClanLeaveText");
		Langify(editButtonText, "uiClanEditText");
		Langify(disbandButtonText, "uiClanDisbandText");
		Langify(scoreTitleText, "uiClanScore");
		Langify(membersTitleText, "uiClanMembers");
		Langify(joinTitleText, "uiClanJoinPolicy");

		UIManager.SetOnClick(closeButton, (close) => Close());
		UIManager.SetOnClick(joinButton, (join) => OnJoinClick());
		UIManager.SetOnClick(leaveButton, (leave) => OnLeaveClick());
		UIManager.SetOnClick(editButton, (edit) => OnEditClick());
		UIManager.SetOnClick(disbandButton, (disband) => OnDisbandClick());
		UIManager.SetOnClick(backButton, (back) => OnBackClick());

		// Joining, a full info response and a details change all go through the same handler,
		// which replaces the stored clan data.
		GameManager.Clans.OnJoined += OnInfoReceived;
		GameManager.Clans.OnInfoReceived += OnInfoReceived;
		GameManager.Clans.OnDetailsUpdated += OnInfoReceived;
		GameManager.Clans.OnMembersUpdated += OnMemberUpdated;
		GameManager.Clans.OnLeaderChanged += OnLeaderUpdated;
		// Member, leader and leave events redraw from the stored _clanData, so one of the info
		// paths must have set it first.
		GameManager.Clans.OnLeft += OnPlayerLeft;
	}

	void OnJoinClick()
	{
		ActionManager.DoRequestJoinClan(_clanData.id);
	}

	void OnLeaveClick()
	{
		GameManager.UI.PopupLeaveClan(() =>
		{
			ActionManager.DoRequestLeaveClan();
		});
	}

	void OnDisbandClick()
	{
		// Same confirmation and request as leaving, except that this also closes the dialog.
		GameManager.UI.PopupLeaveClan(() =>
		{
			ActionManager.DoRequestLeaveClan();
			Close();
		});
	}

	void OnPlayerLeft()
	{
		UpdateDetails(_clanData);
	}

	void OnInfoReceived(ClanVO data)
	{
		_clanData = data;

		// loadingState is optional. Open shows it when no member data was available.
		if (loadingState != null)
		{
			loadingState.Toggle(false);
		}

		UpdateDetails(data);
	}

	void OnMemberUpdated(ICollection<PlayerAttackInfoVO> list)
	{
		// Copied into the clan's members, which the details (count, buttons, list) are rebuilt from.
		var data = new List<PlayerAttackInfoVO>();
		foreach (var item in list)
		{
			data.Add(item);
		}

		_clanData.members = data.ToArray();
		UpdateDetails(_clanData);
	}

	void OnLeaderUpdated()
	{
		UpdateDetails(_clanData);
	}

	void OnEditClick()
	{
		creationToggle.Toggle(true);
		// Opens the editor on its main screen rather than the icon picker, with the back button
		// available.
		creationUI.iconSelectToggle.Toggle(false);
		backButton.gameObject.SetActive(true);
	}

	void OnBackClick()
	{
		creationToggle.Toggle(false);
	}

	void OnShowIconScreen()
	{
		backButton.gameObject.SetActive(false);
	}

	void OnHideIconScreen()
	{
		backButton.gameObject.SetActive(true);
	}

	void UpdateDetails(ClanVO data)
	{
		clanIcon.sprite = InterfaceController.GetClanImage(data.icon);
		allianceIcon.sprite = InterfaceController.GetSmallAllianceImage(data.allianceId);
		allianceNameText.text = InterfaceController.GetAllianceName(data.allianceId);

		Langify(titleText, data.name, true);
		Langify(descriptionText, data.description, true);
		Langify(scoreText, data.pointsTotal.ToString(), true);
		Langify(membersText, data.numMembers + "/" + data.maxMembers, true);

		// "Cannot join" takes precedence over "request to join"; if neither applies, joining is
		// open.
		if (!data.canJoin)
			Langify(joinText, "uiClanCannotJoin");
		else if (data.requestJoin)
			Langify(joinText, "uiClanRequestJoin");
		else
			Langify(joinText, "uiClanCanJoin");

		// In the player's own clan, the leader (the local player matching data.playerId) gets
		// edit, and gets disband only as the sole member. Other members get leave instead. For
		// example, the leader of a 1/20 clan sees both edit and disband.
		if (GameManager.Clans.IsCurrentClan(data.id))
		{
			var local = PlayerManager.IsLocalPlayer(data.playerId);
			editButton.gameObject.SetActive(local);
			leaveButton.gameObject.SetActive(!local);
			joinButton.gameObject.SetActive(false);
			disbandButton.gameObject.SetActive(local && data.numMembers == 1);
		}
		else if (GameManager.Clans.HasClan())
		{
			editButton.gameObject.SetActive(false);
			leaveButton.gameObject.SetActive(false);
			disbandButton.gameObject.SetActive(false);
			joinButton.gameObject.SetActive(true);
			joinButton.interactable = false;
		}
		else
		{
			editButton.gameObject.SetActive(false);
			leaveButton.gameObject.SetActive(false);
			disbandButton.gameObject.SetActive(false);
			joinButton.gameObject.SetActive(true);
			joinButton.interactable = true;
		}

		var members = new List<PlayerAttackInfoVO>();
		foreach (var member in data.members)
		{
			members.Add(member);
		}
		BuildMemberList(members);

		// Any redraw closes the editor, including one caused by the player's own edit.
		creationToggle.Toggle(false);
		creationUI.UpdateEditState(data);
	}

	void BuildMemberList(List<PlayerAttackInfoVO> list)
	{
		if (_items.Count > 0)
		{
			ClearMemberList();
		}

		// Sorting uses the stored clan's leader, not the list argument, so _clanData must be set
		// before this runs.
		var leaderId = _clanData.playerId;
		list.Sort((PlayerAttackInfoVO a, PlayerAttackInfoVO b) =>
		{
			if (a.playerId == leaderId && b.playerId == leaderId) return 0;
			if (a.playerId == leaderId) return -1;
			if (b.playerId == leaderId) return 1;
			// Non-leaders are ranked by score, highest first. For example, a leader with 10 and
			// members with 50 and 80 rank as 1 leader, 2 the 80, 3 the 50.
			return b.totalScorePoints.CompareTo(a.totalScorePoints);
		});

		var local = PlayerManager.IsLocalPlayer(leaderId);

		var count = 0;
		foreach (var data in list)
		{
			// Only when the local player is the leader do rows other than the leader's get kick
			// and make-leader buttons.
			var showButtons = local && leaderId != data.playerId;
			CreateMember(data, ++count, showButtons);
		}
	}

	void CreateMember(PlayerAttackInfoVO data, int position, bool showButtons)
	{
		var item = GetGridComponent<ClanMemberItem>(prefab, itemGrid);
		_items.Add(item);

		item.nameText.text = data.name;
		item.levelText.text = data.level.ToString();
		item.positionText.text = position.ToString();
		item.scoreText.text = data.totalScorePoints.ToString();

		if (showButtons)
		{
			Langify(item.kickButtonText, "uiClanMemberKick");
			// The lambdas capture this row's player id.
			UIManager.SetOnClick(item.kickButton, (btn) =>
			{
				ActionManager.DoRequestRemoveClanMember(data.playerId);
			});

			Langify(item.leaderButtonText, "uiClanMemberLeader");
			UIManager.SetOnClick(item.leaderButton, (btn) =>
			{
				ActionManager.DoRequestChangeClanLeader(data.playerId);
			});
		}
		else
		{
			// Rows come from one prefab, so unused buttons are hidden explicitly.
			item.kickButton.gameObject.SetActive(false);
			item.leaderButton.gameObject.SetActive(false);
		}
	}

	void ClearMemberList()
	{
		foreach (var item in _items)
		{
			Destroy(item.gameObject);
		}
		_items.Clear();
	}

	public void Open(ClanVO data)
	{
		// Without member data, the loading state is shown and the details wait for OnInfoReceived.
		// Meanwhile _clanData keeps its previous value.
		if (data != null && data.members != null)
		{
			_clanData = data;
			UpdateDetails(data);
		}
		else if (loadingState != null)
		{
			loadingState.Toggle(true);
		}

		creationToggle.Toggle(false);
		Open();
	}
	
	public StateToggle loadingState;

	[Header("Buttons")]
	public Button closeButton;
	public Button backButton;
	[Space(5)]
	public Button joinButton;
	public Text joinButtonText;
	public Button leaveButton;
	public Text leaveButtonText;
	public Button editButton;
	public Text editButtonText;
	public Button disbandButton;
	public Text disbandButtonText;

	[Header("Details")]
	public Image clanIcon;
	public Text titleText;
	public Text descriptionText;
	[Space(5)]
	public Image allianceIcon;
	public Text allianceNameText;
	[Space(5)]
	public Text scoreTitleText;
	public Text scoreText;
	[Space(5)]
	public Text membersTitleText;
	public Text membersText;
	[Space(5)]
	public Text joinTitleText;
	public Text joinText;

	[Header("Members")]
	public ClanMemberItem prefab;
	public LayoutGroup itemGrid;

	[Header("Creation Content")]
	public StateToggle creationToggle;
	public ClanEditUI creationUI;

	ClanVO _clanData;
	List<ClanMemberItem> _items;
}
}
