#pragma warning disable 1591

namespace Selbevio.Android {
	
	
	public partial class Resource {
		
		public partial class String {
			
			public const int Vernacular_P0_12301251231125on1232125581233125 = 2131165444;
			
			public const int Vernacular_P0_123012534123112534by1232125on1233125581234125 = 2131165445;
			
			public const int Vernacular_P0_123012537done = 2131165446;
			
			public const int Vernacular_P0_123012539s = 2131165447;
			
			public const int Vernacular_P0_123012539sFavorites = 2131165450;
			
			public const int Vernacular_P0_123012539sHeavyRotation = 2131166531;
			
			public const int Vernacular_P0_123012539sHistory = 2131165451;
			
			public const int Vernacular_P0_123012539sPlaylists = 2131165454;
			
			public const int Vernacular_P0_123012539sRecentActivity = 2131165460;
			
			public const int Vernacular_P0_123012539sTopAlbums = 2131165463;
			
			public const int Vernacular_P0_123012539squeueisempty46 = 2131165457;
			
			public const int Vernacular_P0_1230125441231125 = 2131165466;
			
			public const int Vernacular_P0_1230125451231125song = 2131165467;
			
			public const int Vernacular_P0_123012547month = 2131165469;
			
			public const int Vernacular_P0_123012547monthafter1231125days = 2131165470;
			
			public const int Vernacular_P0_123012562 = 2131165471;
			
			public const int Vernacular_P0_1230125FM = 2131165514;
			
			public const int Vernacular_P0_1230125Follows = 2131165515;
			
			public const int Vernacular_P0_1230125Minute = 2131165542;
			
			public const int Vernacular_P0_1230125SongStation = 2131165568;
			
			public const int Vernacular_P0_1230125Station = 2131165573;
			
			public const int Vernacular_P0_1230125addedasongtoyourplaylist46 = 2131165472;
			
			public const int Vernacular_P0_1230125album = 2131165475;
			
			public const int Vernacular_P0_1230125alsorepliedto123112546 = 2131165477;
			
			public const int Vernacular_P0_1230125alsorepliedtotheircomment46 = 2131165478;
			
			public const int Vernacular_P0_1230125and1231125likedyourcomment46 = 2131165479;
			
			public const int Vernacular_P0_1230125and1231125likethis46 = 2131165480;
			
			public const int Vernacular_P0_1230125and1231125otherslikedyourcomment46 = 2131165481;
			
			public const int Vernacular_P0_1230125and1231125otherslikethis46 = 2131165482;
			
			public const int Vernacular_P0_1230125and1231125othersstartedfollowingyou46 = 2131165483;
			
			public const int Vernacular_P0_1230125and1231125startedfollowingyou46 = 2131165484;
			
			public const int Vernacular_P0_1230125and1otherlikethis46 = 2131165485;
			
			public const int Vernacular_P0_1230125artist = 2131165487;
			
			public const int Vernacular_P0_1230125as1231125 = 2131165489;
			
			public const int Vernacular_P0_1230125by1231125 = 2131165490;
			
			public const int Vernacular_P0_1230125comment = 2131165491;
			
			public const int Vernacular_P0_1230125commentedonanalbum46 = 2131165493;
			
			public const int Vernacular_P0_1230125commentedonanartist46 = 2131165494;
			
			public const int Vernacular_P0_1230125commentedonaplaylist46 = 2131165495;
			
			public const int Vernacular_P0_1230125commentedonasong46 = 2131165496;
			
			public const int Vernacular_P0_1230125commentedonyourplaylist46 = 2131165497;
			
			public const int Vernacular_P0_1230125dayago = 2131165498;
			
			public const int Vernacular_P0_1230125dayofsubscriptioncreditremaining = 2131165500;
			
			public const int Vernacular_P0_1230125doesn39thaveanydownloads46 = 2131165502;
			
			public const int Vernacular_P0_1230125doesn39thaveanyplaylists46 = 2131165505;
			
			public const int Vernacular_P0_1230125download = 2131165508;
			
			public const int Vernacular_P0_1230125downloads46 = 2131165510;
			
			public const int Vernacular_P0_1230125favorite = 2131165511;
			
			public const int Vernacular_P0_1230125favoritedyourplaylist46 = 2131165513;
			
			public const int Vernacular_P0_1230125followsyou = 2131165516;
			
			public const int Vernacular_P0_1230125hasn39tfavoritedanythingyet46 = 2131165517;
			
			public const int Vernacular_P0_1230125hasn39tplayedanymusic46 = 2131165520;
			
			public const int Vernacular_P0_1230125hasnoactivity46 = 2131165523;
			
			public const int Vernacular_P0_1230125hasnofollowers46 = 2131165526;
			
			public const int Vernacular_P0_1230125hourago = 2131165529;
			
			public const int Vernacular_P0_1230125isn39tfollowinganybody46 = 2131165531;
			
			public const int Vernacular_P0_1230125isreadyforyou46 = 2131165534;
			
			public const int Vernacular_P0_1230125joined91product_name9346 = 2131165535;
			
			public const int Vernacular_P0_1230125kbps = 2131165536;
			
			public const int Vernacular_P0_1230125likedyourcomment46 = 2131165537;
			
			public const int Vernacular_P0_1230125likesthis46 = 2131165538;
			
			public const int Vernacular_P0_1230125mentionedyouinacomment46 = 2131165539;
			
			public const int Vernacular_P0_1230125minute = 2131165540;
			
			public const int Vernacular_P0_1230125minuteago = 2131165544;
			
			public const int Vernacular_P0_1230125monthago = 2131165546;
			
			public const int Vernacular_P0_1230125needstoplaymoremusictounlockapersonalizedstation46 = 2131165548;
			
			public const int Vernacular_P0_1230125of1231125downloaded = 2131165549;
			
			public const int Vernacular_P0_1230125person = 2131165550;
			
			public const int Vernacular_P0_1230125personlikesthis46 = 2131165552;
			
			public const int Vernacular_P0_1230125playlist = 2131165554;
			
			public const int Vernacular_P0_1230125repliedtoyourcomment46 = 2131165556;
			
			public const int Vernacular_P0_1230125reply = 2131165557;
			
			public const int Vernacular_P0_1230125secondago = 2131165558;
			
			public const int Vernacular_P0_1230125sharedalabelwithyou46 = 2131165560;
			
			public const int Vernacular_P0_1230125sharedalivestationwithyou46 = 2131165561;
			
			public const int Vernacular_P0_1230125sharedanalbumwithyou46 = 2131165562;
			
			public const int Vernacular_P0_1230125sharedaplaylistwithyou46 = 2131165563;
			
			public const int Vernacular_P0_1230125sharedasongwithyou46 = 2131165564;
			
			public const int Vernacular_P0_1230125sharedastationwithyou46 = 2131165565;
			
			public const int Vernacular_P0_1230125song = 2131165566;
			
			public const int Vernacular_P0_1230125startedfollowing123112546 = 2131165569;
			
			public const int Vernacular_P0_1230125startedfollowingyou46 = 2131165570;
			
			public const int Vernacular_P0_1230125station = 2131165571;
			
			public const int Vernacular_P0_1230125subscribedto91product_name9346 = 2131165574;
			
			public const int Vernacular_P0_1230125theplaylist34123112534by1232125on1233125581234125 = 2131165577;
			
			public const int Vernacular_P0_1230125weekago = 2131165580;
			
			public const int Vernacular_P0_1230125willbedownloadedwhenyou39reconnectedtoWi45Fi46 = 2131166534;
			
			public const int Vernacular_P0_1230125willbedownloadedwhenyouturndownloadingon46 = 2131165582;
			
			public const int Vernacular_P0_192kbps = 2131166535;
			
			public const int Vernacular_P0_320kbps = 2131166536;
			
			public const int Vernacular_P0_34123012534 = 2131165583;
			
			public const int Vernacular_P0_35NowPlaying = 2131165584;
			
			public const int Vernacular_P0_3740strong41Tryfreefor30days463740endStrong41369469947month43salestaxbilledtoyourTELUSaccountwhenfreetrialends46Cancelanytime46 = 2131165585;
			
			public const int Vernacular_P0_40Recommended41 = 2131165586;
			
			public const int Vernacular_P0_42Upto1230125kbps = 2131165587;
			
			public const int Vernacular_P0_48kbps = 2131166537;
			
			public const int Vernacular_P0_64kbps = 2131166538;
			
			public const int Vernacular_P0_91product_name9345Castingto1230125 = 2131165588;
			
			public const int Vernacular_P0_91product_name9345NowPlaying = 2131165589;
			
			public const int Vernacular_P0_91product_name9391plus_upsell_name93 = 2131165590;
			
			public const int Vernacular_P0_91product_name93Free = 2131165593;
			
			public const int Vernacular_P0_91product_name93NotAvailableYet46 = 2131165603;
			
			public const int Vernacular_P0_91product_name93PlaybackStopped33 = 2131165604;
			
			public const int Vernacular_P0_91product_name93Select = 2131165605;
			
			public const int Vernacular_P0_91product_name93Station = 2131165606;
			
			public const int Vernacular_P0_91product_name93Unlimited = 2131165607;
			
			public const int Vernacular_P0_91product_name93Unlimitedtrialexpired46 = 2131165608;
			
			public const int Vernacular_P0_91product_name93Web = 2131165609;
			
			public const int Vernacular_P0_91product_name93couldnotsignintoFacebook46Pleasetryagainlater46 = 2131165591;
			
			public const int Vernacular_P0_91product_name93encounteredanerror46Pleasetryagainlater46 = 2131165592;
			
			public const int Vernacular_P0_91product_name93hasupdateditsTermsandPrivacyPolicy = 2131165594;
			
			public const int Vernacular_P0_91product_name93isdownloadingyourmusic = 2131165595;
			
			public const int Vernacular_P0_91product_name93isnolongeracceptingnewregistrations46 = 2131166500;
			
			public const int Vernacular_P0_91product_name93isnolongercastingto123012546 = 2131165596;
			
			public const int Vernacular_P0_91product_name93isnolongercastingto123012546Pleasecheckyourconnectionortryagainlater46 = 2131165597;
			
			public const int Vernacular_P0_91product_name93isnotaccessibleatthistime44checkthatyouhaveanetworkconnectionandtryagain46 = 2131165598;
			
			public const int Vernacular_P0_91product_name93isnotavailableinyourcountryyet46Signuptoknowwhen91product_name93isavailableinyourcountry46 = 2131165599;
			
			public const int Vernacular_P0_91product_name93isontheweb44too46It8217sbig44bold44beautiful44andaccessibleonanybrowser44soyoucantapinto91product_name93anywherethere8217sacomputer46 = 2131165600;
			
			public const int Vernacular_P0_91product_name93isplayingelsewhere = 2131165601;
			
			public const int Vernacular_P0_91product_name93isupdatingyourcollection4610Thismaytakeafewminutes46 = 2131165602;
			
			public const int Vernacular_P0_91product_name93willbebackshortly46Sorryfortheinconvenience46 = 2131165610;
			
			public const int Vernacular_P0_91product_name93willbeunavailableuntil1230125at123112546 = 2131165611;
			
			public const int Vernacular_P0_96kbps = 2131166539;
			
			public const int Vernacular_P0_ABOUTTHISSTATION = 2131165612;
			
			public const int Vernacular_P0_ACCOUNT = 2131165615;
			
			public const int Vernacular_P0_AD = 2131165618;
			
			public const int Vernacular_P0_ADDITIONAL = 2131165621;
			
			public const int Vernacular_P0_APP = 2131165650;
			
			public const int Vernacular_P0_Absolutepath = 2131165613;
			
			public const int Vernacular_P0_Accept = 2131165614;
			
			public const int Vernacular_P0_Account47TrialExpired = 2131165616;
			
			public const int Vernacular_P0_Activity = 2131165617;
			
			public const int Vernacular_P0_AddArtisttoFavorites = 2131166540;
			
			public const int Vernacular_P0_AddartisttoFavorites = 2131165619;
			
			public const int Vernacular_P0_AddedtoDownloads = 2131165620;
			
			public const int Vernacular_P0_Additionaloptionscurrentlyunavailable46 = 2131165622;
			
			public const int Vernacular_P0_AddlabeltoFavorites = 2131165623;
			
			public const int Vernacular_P0_AddtoFavorites = 2131165624;
			
			public const int Vernacular_P0_AddtoPlaylist = 2131165626;
			
			public const int Vernacular_P0_Addtoplaylist = 2131165625;
			
			public const int Vernacular_P0_Adventurous = 2131165627;
			
			public const int Vernacular_P0_Afterupgrading44turnoffAuto45Renewalonyour91product_name9391plus_upsell_name93subscription44whichisbilledthroughiTunes46We39llremindyouagainafteryoufinish46 = 2131165628;
			
			public const int Vernacular_P0_Album = 2131165629;
			
			public const int Vernacular_P0_AlbumList = 2131165630;
			
			public const int Vernacular_P0_Albums = 2131165631;
			
			public const int Vernacular_P0_Albums38Songs = 2131165632;
			
			public const int Vernacular_P0_All = 2131165633;
			
			public const int Vernacular_P0_AllPlaylists = 2131165637;
			
			public const int Vernacular_P0_Allfuturedownloadswillbedownloadedat1230125kbps46Doyoualsowanttoremoveallyourcurrentdownloadsandreplacethemwithsongsusingthisselection63 = 2131165634;
			
			public const int Vernacular_P0_Allow = 2131165635;
			
			public const int Vernacular_P0_AllowDownloads = 2131165636;
			
			public const int Vernacular_P0_AlreadyCreatedAccount = 2131165638;
			
			public const int Vernacular_P0_Alreadyhaveanaccount63 = 2131165639;
			
			public const int Vernacular_P0_Alternative = 2131165640;
			
			public const int Vernacular_P0_Always = 2131165641;
			
			public const int Vernacular_P0_Anerroroccurred = 2131165642;
			
			public const int Vernacular_P0_Anerroroccurred44pleasetryagain46 = 2131165643;
			
			public const int Vernacular_P0_Anerroroccurredwhileregistering46Pleasere45enteryouremailaddress = 2131165644;
			
			public const int Vernacular_P0_Anerroroccurredwhilesubmitting46Pleasere45enteryouremailaddress46 = 2131165645;
			
			public const int Vernacular_P0_Anetworkconnectionisneeded46Goonline63 = 2131165646;
			
			public const int Vernacular_P0_Anetworkconnectionisneededtoviewthiscontent46 = 2131165647;
			
			public const int Vernacular_P0_Anetworkconnectionisrequiredtoverifyyour91product_name93subscription46 = 2131165648;
			
			public const int Vernacular_P0_Anewversionof91product_name93isavailable46Wouldyouliketoupdatenow63 = 2131166541;
			
			public const int Vernacular_P0_Anewversionof91product_name93isavailableandmustbeinstalledinorderfor91product_name93tocontinueworking46 = 2131166542;
			
			public const int Vernacular_P0_Anewwaytomanageyourdownloads46 = 2131165649;
			
			public const int Vernacular_P0_Areyousure63 = 2131165651;
			
			public const int Vernacular_P0_Areyousureyouwanttodeletethisplaylist63Oncedeleted44itcan39tberecovered46 = 2131165652;
			
			public const int Vernacular_P0_Areyousureyouwanttoresetyourdownloads63 = 2131165653;
			
			public const int Vernacular_P0_Areyousureyouwanttounfollow123012563 = 2131165654;
			
			public const int Vernacular_P0_Artist = 2131165655;
			
			public const int Vernacular_P0_ArtistBio = 2131165657;
			
			public const int Vernacular_P0_ArtistDetails = 2131165658;
			
			public const int Vernacular_P0_ArtistName = 2131165659;
			
			public const int Vernacular_P0_ArtistOnly = 2131165660;
			
			public const int Vernacular_P0_ArtistStationsfromListenedToArtist = 2131165663;
			
			public const int Vernacular_P0_Artistalreadyadded46Pleasetryagain46 = 2131165656;
			
			public const int Vernacular_P0_Artists = 2131165661;
			
			public const int Vernacular_P0_Artists44albums44songs44andpeople = 2131165662;
			
			public const int Vernacular_P0_Asa91plus_upsell_name93subscriber44youcanplaythisalbumbydownloadingitfirst46 = 2131165664;
			
			public const int Vernacular_P0_Asa91plus_upsell_name93subscriber44youcanplaythisplaylistbydownloadingitfirst46 = 2131165665;
			
			public const int Vernacular_P0_Asa91plus_upsell_name93subscriber44youcanplaythissongbydownloadingitfirst46 = 2131165666;
			
			public const int Vernacular_P0_Astationfeaturingthisweek39snewmusic46 = 2131165669;
			
			public const int Vernacular_P0_Astationfeaturingyourfavorites = 2131165670;
			
			public const int Vernacular_P0_Asubscriptionto91product_name93Unlimitedisrequiredtolistentomusicinthiscar46Upgradeandenjoytheridewithendlessstations44playlists44albums44andsongs46 = 2131165671;
			
			public const int Vernacular_P0_Asyoukeepplayingmusic44yourrecentlistenswillshowuprighthere46 = 2131165672;
			
			public const int Vernacular_P0_Asyoulisten44thealbumsyouplaymostoftenwillshowuphere46 = 2131165673;
			
			public const int Vernacular_P0_Atleast6characters = 2131165674;
			
			public const int Vernacular_P0_AudioEffects = 2131165675;
			
			public const int Vernacular_P0_AudioFX = 2131165676;
			
			public const int Vernacular_P0_AuthorizeApp = 2131165677;
			
			public const int Vernacular_P0_AutoDownloadingDisabled = 2131165678;
			
			public const int Vernacular_P0_AutoPlayOff = 2131165679;
			
			public const int Vernacular_P0_AutoPlayOn = 2131165680;
			
			public const int Vernacular_P0_AutoPlayStation = 2131165681;
			
			public const int Vernacular_P0_BASSBOOST = 2131165683;
			
			public const int Vernacular_P0_BROWSE = 2131166545;
			
			public const int Vernacular_P0_BassBoost = 2131165682;
			
			public const int Vernacular_P0_BeginDownloads = 2131166543;
			
			public const int Vernacular_P0_Begindownloads = 2131165684;
			
			public const int Vernacular_P0_Biography = 2131165685;
			
			public const int Vernacular_P0_BirthYear = 2131165686;
			
			public const int Vernacular_P0_Blues = 2131165687;
			
			public const int Vernacular_P0_Browse = 2131166544;
			
			public const int Vernacular_P0_Browsefortherightsound46 = 2131166546;
			
			public const int Vernacular_P0_BytappingSaveyouconfirmthatyouagreetothe = 2131165689;
			
			public const int Vernacular_P0_COLLABORATIONS = 2131165718;
			
			public const int Vernacular_P0_COLLECTION = 2131165720;
			
			public const int Vernacular_P0_COMINGSOON = 2131166551;
			
			public const int Vernacular_P0_CONNECTION = 2131165727;
			
			public const int Vernacular_P0_Can39tDownloadWhilePlaying = 2131165690;
			
			public const int Vernacular_P0_Can39tshowcontentwhileoffline46 = 2131165691;
			
			public const int Vernacular_P0_Cancel = 2131165692;
			
			public const int Vernacular_P0_CannotSetCustomPath = 2131165694;
			
			public const int Vernacular_P0_Cannotgoonline = 2131165693;
			
			public const int Vernacular_P0_Castingto1230125 = 2131165695;
			
			public const int Vernacular_P0_CellularSoundQuality = 2131165696;
			
			public const int Vernacular_P0_Changealldownloads = 2131166547;
			
			public const int Vernacular_P0_Changeyourfavoriteartists = 2131165697;
			
			public const int Vernacular_P0_CheckNow = 2131166549;
			
			public const int Vernacular_P0_CheckProgress = 2131165707;
			
			public const int Vernacular_P0_CheckingforSongs464646 = 2131166548;
			
			public const int Vernacular_P0_Checkingforsongs464646 = 2131165698;
			
			public const int Vernacular_P0_Checknow = 2131165699;
			
			public const int Vernacular_P0_Checkout1231125on91product_name9382121230125 = 2131165700;
			
			public const int Vernacular_P0_Checkoutthisalbumby123112582121230125 = 2131165701;
			
			public const int Vernacular_P0_Checkoutthislivestation451230125 = 2131165702;
			
			public const int Vernacular_P0_Checkoutthisplaylist82121230125 = 2131165703;
			
			public const int Vernacular_P0_Checkoutthissongby1231125451230125 = 2131165704;
			
			public const int Vernacular_P0_Checkoutthisstation82121230125 = 2131165705;
			
			public const int Vernacular_P0_Checkoutyourstation = 2131165706;
			
			public const int Vernacular_P0_Checkprogress = 2131166550;
			
			public const int Vernacular_P0_Checkyouremail46 = 2131165708;
			
			public const int Vernacular_P0_ChooseaPlaylist = 2131165709;
			
			public const int Vernacular_P0_Chooselistenerstofollow46 = 2131165710;
			
			public const int Vernacular_P0_Choosewhichlistenerstofollow = 2131165711;
			
			public const int Vernacular_P0_Christian47Gospel = 2131165712;
			
			public const int Vernacular_P0_Classical = 2131165713;
			
			public const int Vernacular_P0_Close = 2131165714;
			
			public const int Vernacular_P0_Close91product_name93 = 2131165715;
			
			public const int Vernacular_P0_Code = 2131165716;
			
			public const int Vernacular_P0_Collaborations = 2131165717;
			
			public const int Vernacular_P0_Collection = 2131165719;
			
			public const int Vernacular_P0_Comment = 2131165721;
			
			public const int Vernacular_P0_Commentposted = 2131165722;
			
			public const int Vernacular_P0_Comments = 2131165723;
			
			public const int Vernacular_P0_Compilations = 2131165724;
			
			public const int Vernacular_P0_Complimentarysubscription45EndsToday33 = 2131165725;
			
			public const int Vernacular_P0_Complimentarysubscription45EndsTomorrow33 = 2131165726;
			
			public const int Vernacular_P0_ConnecttoFacebook = 2131165728;
			
			public const int Vernacular_P0_ConnecttoTwitter = 2131165729;
			
			public const int Vernacular_P0_ContactSupport = 2131165730;
			
			public const int Vernacular_P0_Continue = 2131165731;
			
			public const int Vernacular_P0_ContinueDownloading46 = 2131165733;
			
			public const int Vernacular_P0_Continuedownloading46 = 2131165732;
			
			public const int Vernacular_P0_CopyLinktoClipboard = 2131165734;
			
			public const int Vernacular_P0_Copyright1692014Selbevio44Inc46 = 2131166552;
			
			public const int Vernacular_P0_Copyright1692015Selbevio44Inc46 = 2131165735;
			
			public const int Vernacular_P0_Couldn39taddartist46Pleasetryagain46 = 2131165736;
			
			public const int Vernacular_P0_Couldn39tloadcontent44taptoretry46 = 2131165737;
			
			public const int Vernacular_P0_Couldn39tloadcontent46 = 2131165738;
			
			public const int Vernacular_P0_Couldn39tremoveartist46Pleasetryagain46 = 2131165739;
			
			public const int Vernacular_P0_Couldnotfind1230125 = 2131166553;
			
			public const int Vernacular_P0_Country = 2131165740;
			
			public const int Vernacular_P0_Createorfavoriteaplaylistonthe91product_name93mobileapp46 = 2131165741;
			
			public const int Vernacular_P0_Createyouraccountfor58 = 2131165742;
			
			public const int Vernacular_P0_Creating1230125 = 2131165743;
			
			public const int Vernacular_P0_Critic39sReview = 2131165744;
			
			public const int Vernacular_P0_Currentpasswordcannotbeempty = 2131165745;
			
			public const int Vernacular_P0_Custom = 2131165746;
			
			public const int Vernacular_P0_DOWNLOADS = 2131165779;
			
			public const int Vernacular_P0_Dance = 2131165747;
			
			public const int Vernacular_P0_Delete = 2131165748;
			
			public const int Vernacular_P0_DeletePlaylist = 2131166554;
			
			public const int Vernacular_P0_Deleteplaylist = 2131165749;
			
			public const int Vernacular_P0_Deny = 2131165750;
			
			public const int Vernacular_P0_Description = 2131165751;
			
			public const int Vernacular_P0_Didyouknow63 = 2131165752;
			
			public const int Vernacular_P0_Disabled = 2131165753;
			
			public const int Vernacular_P0_Discoverthebestof91product_name9346 = 2131165754;
			
			public const int Vernacular_P0_Dismiss = 2131165755;
			
			public const int Vernacular_P0_Don39tPlayLater = 2131166555;
			
			public const int Vernacular_P0_Don39thaveanaccountyet63 = 2131165756;
			
			public const int Vernacular_P0_Don39tplaylater = 2131165757;
			
			public const int Vernacular_P0_Don39tremindmeagain = 2131165758;
			
			public const int Vernacular_P0_Don39tseetheemail63Checkyourspamfolder46 = 2131165759;
			
			public const int Vernacular_P0_Don39twantinterruptions63 = 2131165760;
			
			public const int Vernacular_P0_Done = 2131165761;
			
			public const int Vernacular_P0_Download1230125songsandreplacethemuptoonceperday = 2131165762;
			
			public const int Vernacular_P0_Downloadandplaymusicanywhereyourphonegoes44evenifyoudon39thaveasignal46 = 2131165763;
			
			public const int Vernacular_P0_Downloadandplaymusicanywhereyourphonegoes44evenifyoudon8217thaveasignal46 = 2131165764;
			
			public const int Vernacular_P0_Downloadcomplete = 2131165765;
			
			public const int Vernacular_P0_Downloaded1230125song = 2131165766;
			
			public const int Vernacular_P0_Downloading1230125 = 2131165768;
			
			public const int Vernacular_P0_Downloading1230125song = 2131165769;
			
			public const int Vernacular_P0_Downloadingiscurrentlydisabled46 = 2131165771;
			
			public const int Vernacular_P0_DownloadingiscurrentlyonlyenabledforWi45Ficonnections46 = 2131165772;
			
			public const int Vernacular_P0_Downloadmorethan1230125songs44andnewdownloadswillautomaticallyreplacetheoldestones46 = 2131165773;
			
			public const int Vernacular_P0_Downloadmusicviathe91product_name93mobileapptolistenwhenyoudon8217thaveasignal46 = 2131165774;
			
			public const int Vernacular_P0_Downloadorupgradetoplayalbums46 = 2131165775;
			
			public const int Vernacular_P0_Downloadorupgradetoplayanysong46 = 2131165776;
			
			public const int Vernacular_P0_Downloadorupgradetoplayplaylists46 = 2131165777;
			
			public const int Vernacular_P0_Downloads = 2131165778;
			
			public const int Vernacular_P0_DownloadsOnly = 2131165782;
			
			public const int Vernacular_P0_DownloadsSoundQuality = 2131165783;
			
			public const int Vernacular_P0_Downloadscannotberemoved46Newdownloadsautomaticallyreplaceolderones46Upgradeto91product_name93Unlimitedformoreoptions46 = 2131165780;
			
			public const int Vernacular_P0_Downloadsettings = 2131165781;
			
			public const int Vernacular_P0_DownloadtoMobile = 2131166556;
			
			public const int Vernacular_P0_Downloadtomobile = 2131165784;
			
			public const int Vernacular_P0_Downloadupto1230125newsongsaday46 = 2131165785;
			
			public const int Vernacular_P0_Doyouwanttosubscribeto91product_name93Unlimited63ThissubscriptionwillautomaticallybebilledtoyourTelusaccounteachmonth46 = 2131165786;
			
			public const int Vernacular_P0_EQUALIZER = 2131165808;
			
			public const int Vernacular_P0_Edit = 2131165788;
			
			public const int Vernacular_P0_EditAddressorRe45send = 2131165789;
			
			public const int Vernacular_P0_EditPlaylistArtwork = 2131165790;
			
			public const int Vernacular_P0_EditTitle38Description = 2131165791;
			
			public const int Vernacular_P0_Electronic = 2131165792;
			
			public const int Vernacular_P0_EmailSent = 2131165793;
			
			public const int Vernacular_P0_Emailupdated = 2131165794;
			
			public const int Vernacular_P0_Empty = 2131165795;
			
			public const int Vernacular_P0_Emptypathentered46 = 2131165796;
			
			public const int Vernacular_P0_Enabled = 2131165797;
			
			public const int Vernacular_P0_Endlessstations = 2131165798;
			
			public const int Vernacular_P0_Enhancedstationsandyourchoiceofsongstoplayanytime461230125daysfree44then123112547month46 = 2131165799;
			
			public const int Vernacular_P0_Enhancedstationsandyourchoiceofsongstoplayanytime46Only123012547month46 = 2131165800;
			
			public const int Vernacular_P0_Enjoyfullalbumsandplaylists44songsondemand44enhancedstations44andunlimiteddownloads8212allwithoutadsfor123012547month46 = 2131165801;
			
			public const int Vernacular_P0_Enjoyfullalbumsandplaylists44songsondemand44enhancedstations44andunlimiteddownloads8212allwithoutadsfor123012547month46First1231125daysfree46 = 2131165802;
			
			public const int Vernacular_P0_EnjoyingtheMusic63 = 2131165803;
			
			public const int Vernacular_P0_Enteranartistnameorgenre = 2131165804;
			
			public const int Vernacular_P0_Enterartist44song44oruser = 2131165805;
			
			public const int Vernacular_P0_Enteryouremailaddress = 2131165806;
			
			public const int Vernacular_P0_Equalizer = 2131165807;
			
			public const int Vernacular_P0_Error = 2131165809;
			
			public const int Vernacular_P0_ErrorGettingSettings = 2131165816;
			
			public const int Vernacular_P0_ErrorUpdatingSettings = 2131165829;
			
			public const int Vernacular_P0_Erroraddingtofavorites = 2131165810;
			
			public const int Vernacular_P0_Erroraddingtoplaylist = 2131165811;
			
			public const int Vernacular_P0_Errorconnectingfacebook = 2131165812;
			
			public const int Vernacular_P0_Errorconnectingtwitter = 2131165813;
			
			public const int Vernacular_P0_Errordownloadingtomobile = 2131165814;
			
			public const int Vernacular_P0_Errorfollowinguser = 2131165815;
			
			public const int Vernacular_P0_Errornavigatingtostation = 2131165817;
			
			public const int Vernacular_P0_Errorpostingcomment = 2131165818;
			
			public const int Vernacular_P0_Errorremovingfromfavorites = 2131165819;
			
			public const int Vernacular_P0_Errorremovingfrommobile = 2131165820;
			
			public const int Vernacular_P0_Errorremovingfromplaylist = 2131165821;
			
			public const int Vernacular_P0_Errorretrievingcontent = 2131165822;
			
			public const int Vernacular_P0_Errorstartingplayback = 2131165823;
			
			public const int Vernacular_P0_Errorunfollowinguser = 2131165824;
			
			public const int Vernacular_P0_Errorupdatingemail = 2131165825;
			
			public const int Vernacular_P0_Errorupdatingimage = 2131165826;
			
			public const int Vernacular_P0_Errorupdatingpassword = 2131165827;
			
			public const int Vernacular_P0_Errorupdatingprofile = 2131165828;
			
			public const int Vernacular_P0_Everyone = 2131165830;
			
			public const int Vernacular_P0_Everythingyouloveinoneplace46 = 2131165831;
			
			public const int Vernacular_P0_External40recommended41 = 2131165832;
			
			public const int Vernacular_P0_Externalstorageisunavailable464646 = 2131165833;
			
			public const int Vernacular_P0_FEATURING = 2131165841;
			
			public const int Vernacular_P0_FROMARTIST = 2131165859;
			
			public const int Vernacular_P0_F_123012539s = 2131165449;
			
			public const int Vernacular_P0_F_123012539sHeavyRotation = 2131166533;
			
			public const int Vernacular_P0_F_123012539sHistory = 2131165453;
			
			public const int Vernacular_P0_F_123012539sPlaylists = 2131165456;
			
			public const int Vernacular_P0_F_123012539sRecentActivity = 2131165462;
			
			public const int Vernacular_P0_F_123012539sTopAlbums = 2131165465;
			
			public const int Vernacular_P0_F_123012539squeueisempty46 = 2131165459;
			
			public const int Vernacular_P0_F_1230125addedsomemusictohercollection46 = 2131165473;
			
			public const int Vernacular_P0_F_1230125doesn39thaveanydownloads46 = 2131165504;
			
			public const int Vernacular_P0_F_1230125doesn39thaveanyplaylists46 = 2131165507;
			
			public const int Vernacular_P0_F_1230125hasn39tfavoritedanythingyet46 = 2131165519;
			
			public const int Vernacular_P0_F_1230125hasn39tplayedanymusic46 = 2131165522;
			
			public const int Vernacular_P0_F_1230125hasnoactivity46 = 2131165525;
			
			public const int Vernacular_P0_F_1230125hasnofollowers46 = 2131165528;
			
			public const int Vernacular_P0_F_1230125isn39tfollowinganybody46 = 2131165533;
			
			public const int Vernacular_P0_F_1230125syncedsomemusictoher91product_name93mobileapp46 = 2131165575;
			
			public const int Vernacular_P0_F_1230125updatedherplaylist46 = 2131165578;
			
			public const int Vernacular_P0_F_Astationfeaturingallherfavorites = 2131165667;
			
			public const int Vernacular_P0_F_Nobodyisfollowingyou46 = 2131165975;
			
			public const int Vernacular_P0_F_Starringallherfavorites = 2131166199;
			
			public const int Vernacular_P0_F_Youaren39tfollowinganybody46 = 2131166418;
			
			public const int Vernacular_P0_F_Youdon39thaveanyactivity46 = 2131166432;
			
			public const int Vernacular_P0_F_Youdon39thaveanyofflineplaylists46 = 2131166435;
			
			public const int Vernacular_P0_F_Youdon39thaveanyplaylists46 = 2131166438;
			
			public const int Vernacular_P0_F_Youhaven39tplayedanymusic46 = 2131166445;
			
			public const int Vernacular_P0_F_Yoursearchhadnoresults46 = 2131166487;
			
			public const int Vernacular_P0_F_updated123012539splaylist46 = 2131166339;
			
			public const int Vernacular_P0_Facebookprofileinformationwasinvalid46Missingbirthday46 = 2131165834;
			
			public const int Vernacular_P0_Facebookprofileinformationwasinvalid46Missingemail44birthday46 = 2131165835;
			
			public const int Vernacular_P0_Facebookprofileinformationwasinvalid46Missingemail46 = 2131165836;
			
			public const int Vernacular_P0_Failedtocreateaccount581230125 = 2131165837;
			
			public const int Vernacular_P0_Failedtogetapplicationmetadata44aborting464646 = 2131165838;
			
			public const int Vernacular_P0_Favorites = 2131165839;
			
			public const int Vernacular_P0_Favoritesisyourcollection44evolved46Addanythingtoyourfavorites8212fromsongstostations44albumstoartists8212withatapoftheheart46 = 2131165840;
			
			public const int Vernacular_P0_Featuring1230125 = 2131165842;
			
			public const int Vernacular_P0_Female = 2131165843;
			
			public const int Vernacular_P0_FindPeople = 2131165845;
			
			public const int Vernacular_P0_Findmorepeople = 2131165844;
			
			public const int Vernacular_P0_Findsomethingtoadd = 2131165846;
			
			public const int Vernacular_P0_First = 2131165847;
			
			public const int Vernacular_P0_FirstName = 2131165848;
			
			public const int Vernacular_P0_Firstnameisrequired = 2131165849;
			
			public const int Vernacular_P0_Follow = 2131165850;
			
			public const int Vernacular_P0_Followafewpeopletostartdiscoveringnewmusic46 = 2131165851;
			
			public const int Vernacular_P0_Followers = 2131165852;
			
			public const int Vernacular_P0_Following = 2131165853;
			
			public const int Vernacular_P0_Following1230125 = 2131165854;
			
			public const int Vernacular_P0_Followotherlistenerstodiscoverthemusicthey39replaying46 = 2131165855;
			
			public const int Vernacular_P0_Followotherlistenerstoseetheiractivity46 = 2131165856;
			
			public const int Vernacular_P0_Forgotyourpassword63 = 2131165857;
			
			public const int Vernacular_P0_FreeTrial = 2131165858;
			
			public const int Vernacular_P0_Fromnowon44newdownloadswillautomaticallyreplacetheoldestones46 = 2131165860;
			
			public const int Vernacular_P0_Fromnowon44newdownloadswillautomaticallyreplacetheoldestones46Upgradeto91product_name93Unlimited44andkeepasmuchmusicasyouwant46 = 2131165861;
			
			public const int Vernacular_P0_GaplessPlayback = 2131165862;
			
			public const int Vernacular_P0_Genre = 2131165863;
			
			public const int Vernacular_P0_GenreStationsfromListenedToArtist = 2131165864;
			
			public const int Vernacular_P0_GoOffline = 2131166557;
			
			public const int Vernacular_P0_GoOnline = 2131165868;
			
			public const int Vernacular_P0_GoOnline63 = 2131165869;
			
			public const int Vernacular_P0_Gobacktofreestations = 2131165865;
			
			public const int Vernacular_P0_Gooffline = 2131165866;
			
			public const int Vernacular_P0_Goonline = 2131165867;
			
			public const int Vernacular_P0_Goonlinetolistentoliveradio46 = 2131165870;
			
			public const int Vernacular_P0_Gotit = 2131165871;
			
			public const int Vernacular_P0_HeavyRotation = 2131165872;
			
			public const int Vernacular_P0_HeavyRotationStation = 2131166559;
			
			public const int Vernacular_P0_HeavyRotationisthemusicpopularwiththepeopleyoufollow46Asyoufollowfriends44artists44andothermusiclovers44you8217llstarttoseethealbumsthey8217replayingthemost46 = 2131166558;
			
			public const int Vernacular_P0_Help = 2131165873;
			
			public const int Vernacular_P0_Hereareyourfriends39topalbums46 = 2131165874;
			
			public const int Vernacular_P0_HiddenPlaylist = 2131165875;
			
			public const int Vernacular_P0_Higher45qualitysoundrequiresmoredata46 = 2131165876;
			
			public const int Vernacular_P0_Higherqualityaudio46 = 2131165877;
			
			public const int Vernacular_P0_HipHop = 2131165878;
			
			public const int Vernacular_P0_History = 2131165879;
			
			public const int Vernacular_P0_Holiday = 2131165880;
			
			public const int Vernacular_P0_Home = 2131165881;
			
			public const int Vernacular_P0_Howwouldyouliketocontinue63 = 2131165882;
			
			public const int Vernacular_P0_Howwouldyouliketolisten63 = 2131165883;
			
			public const int Vernacular_P0_IAgree = 2131165885;
			
			public const int Vernacular_P0_INFLUENCED = 2131165889;
			
			public const int Vernacular_P0_INSPIREDBY = 2131165891;
			
			public const int Vernacular_P0_INTHISSTATION = 2131165894;
			
			public const int Vernacular_P0_Iacceptthe91product_name93termsofservice46 = 2131165884;
			
			public const int Vernacular_P0_ImportfromFacebook = 2131165886;
			
			public const int Vernacular_P0_ImportfromTwitter = 2131165887;
			
			public const int Vernacular_P0_Indie = 2131165888;
			
			public const int Vernacular_P0_Initializing = 2131165890;
			
			public const int Vernacular_P0_Internal = 2131165892;
			
			public const int Vernacular_P0_Internetconnectionhasbeenlost46 = 2131165893;
			
			public const int Vernacular_P0_Introducing91product_name93Select46 = 2131165895;
			
			public const int Vernacular_P0_Introducinganevenbetter91product_name9346 = 2131166560;
			
			public const int Vernacular_P0_Introduction = 2131165896;
			
			public const int Vernacular_P0_Invalidplaylistname = 2131165897;
			
			public const int Vernacular_P0_Invalidstreamfor1230125 = 2131166561;
			
			public const int Vernacular_P0_Jazz = 2131165898;
			
			public const int Vernacular_P0_Justnow = 2131165899;
			
			public const int Vernacular_P0_KEEPLISTENING = 2131165906;
			
			public const int Vernacular_P0_Keep1230125downloadsatanyonetimetoplaywheneveryouwant44evenoffline46Downloadbypressingandholdinganyitem46 = 2131165900;
			
			public const int Vernacular_P0_Keep1230125downloadsatanyonetimetoplaywheneveryouwant44evenoffline46Downloadwhenyoupressandholdanyitem44orgetstartedhere58 = 2131165901;
			
			public const int Vernacular_P0_Keep1230125downloadsatanyonetimetoplaywheneveryouwant44evenoffline46Newdownloadsautomaticallyreplacetheoldestones46Whenyou39rebackonline44downloadbypressingandholdinganyitem46 = 2131165902;
			
			public const int Vernacular_P0_Keep1230125downloadsatanyonetimetoplaywheneveryouwant44evenoffline46Whenyou39rebackonline44downloadbypressingandholdinganyitem46 = 2131165903;
			
			public const int Vernacular_P0_Keep1230125songstoplayanywhere44evenoffline46 = 2131165904;
			
			public const int Vernacular_P0_KeepListening = 2131165905;
			
			public const int Vernacular_P0_Keeplisteningtoad45freestations44albums44songs44andplaylists44for123012547month46 = 2131165907;
			
			public const int Vernacular_P0_KeeptrackofeverythingyouloveinFavorites44yourexpanded44smartercollection46 = 2131166562;
			
			public const int Vernacular_P0_Keepunlimiteddownloads = 2131165908;
			
			public const int Vernacular_P0_LASTPLAYED = 2131165915;
			
			public const int Vernacular_P0_LIVE = 2131165933;
			
			public const int Vernacular_P0_Label = 2131165909;
			
			public const int Vernacular_P0_Labels = 2131165910;
			
			public const int Vernacular_P0_Last = 2131165911;
			
			public const int Vernacular_P0_Lastchecked581230125 = 2131165912;
			
			public const int Vernacular_P0_Lastchecked58never = 2131165913;
			
			public const int Vernacular_P0_LastName = 2131165914;
			
			public const int Vernacular_P0_LastWeek = 2131165917;
			
			public const int Vernacular_P0_Lastupdated1230125 = 2131165916;
			
			public const int Vernacular_P0_Latin = 2131165918;
			
			public const int Vernacular_P0_LearnMore = 2131165920;
			
			public const int Vernacular_P0_Learnmore = 2131165919;
			
			public const int Vernacular_P0_Learnmoreaboutthenew91product_name9346 = 2131166563;
			
			public const int Vernacular_P0_Likes = 2131165921;
			
			public const int Vernacular_P0_Link = 2131165922;
			
			public const int Vernacular_P0_Linkcopied = 2131165923;
			
			public const int Vernacular_P0_Listenanytime44evenoffline46 = 2131165924;
			
			public const int Vernacular_P0_Listenanywhere44evenoffline46 = 2131165925;
			
			public const int Vernacular_P0_Listenatpristine320kbps46 = 2131165926;
			
			public const int Vernacular_P0_ListenedToAlbum = 2131165927;
			
			public const int Vernacular_P0_Listeners = 2131165928;
			
			public const int Vernacular_P0_Listentoanysongoralbumwheneveryoulike46 = 2131165929;
			
			public const int Vernacular_P0_Listentoanysongoralbumyoulike46 = 2131166564;
			
			public const int Vernacular_P0_Listentoendlessstationswithoutinterruptionsonmobile46 = 2131165930;
			
			public const int Vernacular_P0_Listentostations44yourway46 = 2131165931;
			
			public const int Vernacular_P0_Listentounlimitedmusicseamlessly46 = 2131165932;
			
			public const int Vernacular_P0_LiveStation = 2131165934;
			
			public const int Vernacular_P0_Loading464646 = 2131165935;
			
			public const int Vernacular_P0_Loadingtrack1230125timedout = 2131166565;
			
			public const int Vernacular_P0_LogSubmitted = 2131165939;
			
			public const int Vernacular_P0_LoginError = 2131165936;
			
			public const int Vernacular_P0_Loginfailed = 2131165937;
			
			public const int Vernacular_P0_Logintolisten = 2131165938;
			
			public const int Vernacular_P0_MOREBY = 2131165948;
			
			public const int Vernacular_P0_M_123012539s = 2131165448;
			
			public const int Vernacular_P0_M_123012539sHeavyRotation = 2131166532;
			
			public const int Vernacular_P0_M_123012539sHistory = 2131165452;
			
			public const int Vernacular_P0_M_123012539sPlaylists = 2131165455;
			
			public const int Vernacular_P0_M_123012539sRecentActivity = 2131165461;
			
			public const int Vernacular_P0_M_123012539sTopAlbums = 2131165464;
			
			public const int Vernacular_P0_M_123012539squeueisempty46 = 2131165458;
			
			public const int Vernacular_P0_M_1230125addedsomemusictohiscollection46 = 2131165474;
			
			public const int Vernacular_P0_M_1230125doesn39thaveanydownloads46 = 2131165503;
			
			public const int Vernacular_P0_M_1230125doesn39thaveanyplaylists46 = 2131165506;
			
			public const int Vernacular_P0_M_1230125hasn39tfavoritedanythingyet46 = 2131165518;
			
			public const int Vernacular_P0_M_1230125hasn39tplayedanymusic46 = 2131165521;
			
			public const int Vernacular_P0_M_1230125hasnoactivity46 = 2131165524;
			
			public const int Vernacular_P0_M_1230125hasnofollowers46 = 2131165527;
			
			public const int Vernacular_P0_M_1230125isn39tfollowinganybody46 = 2131165532;
			
			public const int Vernacular_P0_M_1230125syncedsomemusictohis91product_name93mobileapp46 = 2131165576;
			
			public const int Vernacular_P0_M_1230125updatedhisplaylist46 = 2131165579;
			
			public const int Vernacular_P0_M_Astationfeaturingallhisfavorites = 2131165668;
			
			public const int Vernacular_P0_M_Nobodyisfollowingyou46 = 2131165974;
			
			public const int Vernacular_P0_M_Starringallhisfavorites = 2131166200;
			
			public const int Vernacular_P0_M_Youaren39tfollowinganybody46 = 2131166417;
			
			public const int Vernacular_P0_M_Youdon39thaveanyactivity46 = 2131166431;
			
			public const int Vernacular_P0_M_Youdon39thaveanyofflineplaylists46 = 2131166434;
			
			public const int Vernacular_P0_M_Youdon39thaveanyplaylists46 = 2131166437;
			
			public const int Vernacular_P0_M_Youhaven39tplayedanymusic46 = 2131166444;
			
			public const int Vernacular_P0_M_Yoursearchhadnoresults46 = 2131166486;
			
			public const int Vernacular_P0_M_updated123012539splaylist46 = 2131166338;
			
			public const int Vernacular_P0_Makeyourselections46 = 2131165940;
			
			public const int Vernacular_P0_Male = 2131165941;
			
			public const int Vernacular_P0_Manage = 2131165942;
			
			public const int Vernacular_P0_MediaPlayererrorfor1230125 = 2131166566;
			
			public const int Vernacular_P0_Migrating = 2131165943;
			
			public const int Vernacular_P0_Migrating464646 = 2131165944;
			
			public const int Vernacular_P0_More = 2131165945;
			
			public const int Vernacular_P0_MoreBy = 2131165947;
			
			public const int Vernacular_P0_Moreby = 2131165946;
			
			public const int Vernacular_P0_Moreby1230125 = 2131165949;
			
			public const int Vernacular_P0_Morefrom = 2131165950;
			
			public const int Vernacular_P0_Moremusicfrom1230125441231125andmoreisnowon91product_name9346 = 2131165951;
			
			public const int Vernacular_P0_Moremusicfrom1230125and1231125isnowon91product_name9346 = 2131165952;
			
			public const int Vernacular_P0_Moremusicfrom1230125isnowon91product_name9346 = 2131165953;
			
			public const int Vernacular_P0_Moremusicsimilartowhatyoulastplayed46 = 2131165954;
			
			public const int Vernacular_P0_MostPopular = 2131165955;
			
			public const int Vernacular_P0_Mustprovidepasswordtochangeemail = 2131165956;
			
			public const int Vernacular_P0_Mustprovidevalidemailaddress = 2131165957;
			
			public const int Vernacular_P0_NOWPLAYING = 2131165991;
			
			public const int Vernacular_P0_Name = 2131165958;
			
			public const int Vernacular_P0_Networkerrorplaying1230125 = 2131166567;
			
			public const int Vernacular_P0_Never = 2131165959;
			
			public const int Vernacular_P0_NewFollowers = 2131165961;
			
			public const int Vernacular_P0_NewMusicWeekly = 2131165962;
			
			public const int Vernacular_P0_NewPlaylist = 2131165965;
			
			public const int Vernacular_P0_NewPlaylist464646 = 2131165966;
			
			public const int Vernacular_P0_NewReleases = 2131165967;
			
			public const int Vernacular_P0_Newdownloadswillautomaticallyreplacetheoldestones46 = 2131165960;
			
			public const int Vernacular_P0_Newpasswordcannotbeempty = 2131165963;
			
			public const int Vernacular_P0_Newpassworddoesnotmatchverifiedpassword = 2131165964;
			
			public const int Vernacular_P0_No = 2131165968;
			
			public const int Vernacular_P0_No44thanks = 2131165969;
			
			public const int Vernacular_P0_NoInternetconnection46 = 2131165977;
			
			public const int Vernacular_P0_NoMobileAccess = 2131165978;
			
			public const int Vernacular_P0_NoNetwork = 2131165980;
			
			public const int Vernacular_P0_NoNetworkConnection = 2131165981;
			
			public const int Vernacular_P0_NoResults = 2131165983;
			
			public const int Vernacular_P0_NoStorageAvailable = 2131165987;
			
			public const int Vernacular_P0_Noadsorskiplimits = 2131165970;
			
			public const int Vernacular_P0_Noadsorskiplimits46 = 2131165971;
			
			public const int Vernacular_P0_Noalbums = 2131165972;
			
			public const int Vernacular_P0_Nobodyisfollowingyou46 = 2131165973;
			
			public const int Vernacular_P0_Nocommentsyet = 2131165976;
			
			public const int Vernacular_P0_None = 2131165979;
			
			public const int Vernacular_P0_Noresults = 2131165982;
			
			public const int Vernacular_P0_Nosongs = 2131165984;
			
			public const int Vernacular_P0_Nosongstodownload = 2131165985;
			
			public const int Vernacular_P0_Nostations = 2131165986;
			
			public const int Vernacular_P0_NotNow = 2131166569;
			
			public const int Vernacular_P0_Notallowedtoplay1230125 = 2131166568;
			
			public const int Vernacular_P0_Notifications = 2131165988;
			
			public const int Vernacular_P0_NowFollowing = 2131165989;
			
			public const int Vernacular_P0_NowPlaying = 2131165990;
			
			public const int Vernacular_P0_OK = 2131165995;
			
			public const int Vernacular_P0_OK44download = 2131165996;
			
			public const int Vernacular_P0_OR = 2131166008;
			
			public const int Vernacular_P0_Offline = 2131165993;
			
			public const int Vernacular_P0_Offline58Nonetworkavailable = 2131165994;
			
			public const int Vernacular_P0_Okay44gotit33 = 2131166570;
			
			public const int Vernacular_P0_Onelaststep464646 = 2131165998;
			
			public const int Vernacular_P0_OneofmyFacebookorTwitterfriendsjoins91product_name93 = 2131165999;
			
			public const int Vernacular_P0_Online = 2131166000;
			
			public const int Vernacular_P0_Onlypromotedplaylistscanbedownloaded46 = 2131166001;
			
			public const int Vernacular_P0_Onlysubmityour91product_name93applogforanalysiswhenrequestedbyoursupportteam46 = 2131166002;
			
			public const int Vernacular_P0_Onlythefirst1230125songsfromthealbumwillbeaddedtoyourdownloads46 = 2131166003;
			
			public const int Vernacular_P0_Onlythefirst1230125songsfromtheplaylistwillbeaddedtoyourdownloads46 = 2131166004;
			
			public const int Vernacular_P0_Onlythefirst1230125songswillbedownloaded46 = 2131166005;
			
			public const int Vernacular_P0_OpenSourceLicenses = 2131166007;
			
			public const int Vernacular_P0_Opensourcelicenses = 2131166006;
			
			public const int Vernacular_P0_Orstartastationbasedonthisalbum = 2131166010;
			
			public const int Vernacular_P0_Orstartastationbasedonthisplaylist = 2131166011;
			
			public const int Vernacular_P0_Orstartastationbasedonthissong = 2131166012;
			
			public const int Vernacular_P0_Ortryoneofthesenewpopularstations = 2131166013;
			
			public const int Vernacular_P0_Ortryoneofthesepopularstations46 = 2131166014;
			
			public const int Vernacular_P0_Overview = 2131166015;
			
			public const int Vernacular_P0_PLAYBACK = 2131166031;
			
			public const int Vernacular_P0_PLAYLISTS = 2131166038;
			
			public const int Vernacular_P0_PLAYS = 2131166040;
			
			public const int Vernacular_P0_POPULARINYOURAREA = 2131166052;
			
			public const int Vernacular_P0_POPULARON91product_name93 = 2131166053;
			
			public const int Vernacular_P0_POPULARPLAYLISTSINYOURNETWORK = 2131166054;
			
			public const int Vernacular_P0_POPULARSTATIONSINYOURNETWORK = 2131166055;
			
			public const int Vernacular_P0_POPULARWITHTHEPEOPLEYOUFOLLOW = 2131166056;
			
			public const int Vernacular_P0_Password = 2131166016;
			
			public const int Vernacular_P0_Passwordupdated = 2131166017;
			
			public const int Vernacular_P0_Pathdoesnotexist46 = 2131166018;
			
			public const int Vernacular_P0_Pathhaspermissionsproblems46 = 2131166019;
			
			public const int Vernacular_P0_Pathisnotabsolute46 = 2131166020;
			
			public const int Vernacular_P0_Pathisnotadirectory46 = 2131166021;
			
			public const int Vernacular_P0_PauseDownloads = 2131166571;
			
			public const int Vernacular_P0_Paused = 2131166022;
			
			public const int Vernacular_P0_Pausedownloads = 2131166023;
			
			public const int Vernacular_P0_PaymentTerms = 2131166024;
			
			public const int Vernacular_P0_People = 2131166025;
			
			public const int Vernacular_P0_Peopleyoufollow = 2131166026;
			
			public const int Vernacular_P0_PersonalizedStation = 2131166027;
			
			public const int Vernacular_P0_Personalizedforyouandalwaysevolving44Homeiswhat39shappeningon91product_name9346 = 2131166572;
			
			public const int Vernacular_P0_Play = 2131166028;
			
			public const int Vernacular_P0_Play1230125 = 2131166029;
			
			public const int Vernacular_P0_PlayCount = 2131166032;
			
			public const int Vernacular_P0_PlayLater = 2131166573;
			
			public const int Vernacular_P0_PlayNow = 2131166574;
			
			public const int Vernacular_P0_PlayStation = 2131166575;
			
			public const int Vernacular_P0_Playalbums44songs44andplaylists46 = 2131166030;
			
			public const int Vernacular_P0_Playfavoritesongs = 2131166033;
			
			public const int Vernacular_P0_Playlater = 2131166034;
			
			public const int Vernacular_P0_Playlist = 2131166035;
			
			public const int Vernacular_P0_Playlistdeleted = 2131166036;
			
			public const int Vernacular_P0_Playlists = 2131166037;
			
			public const int Vernacular_P0_Playnow = 2131166039;
			
			public const int Vernacular_P0_Playsomemoremusictounlockyourpersonalizedstation46 = 2131166041;
			
			public const int Vernacular_P0_Playstation = 2131166042;
			
			public const int Vernacular_P0_Playunlimitedmusicseamlessly46 = 2131166043;
			
			public const int Vernacular_P0_Pleasedisconnectandsignintoyour91product_name93accountonyourphone46Thenreconnect44andstartlistening46 = 2131166044;
			
			public const int Vernacular_P0_Pleaseenableyourexternalstorage46 = 2131166045;
			
			public const int Vernacular_P0_Pleaseenteryouremailaddress46 = 2131166046;
			
			public const int Vernacular_P0_Pleaseexplainyourproblem46 = 2131166047;
			
			public const int Vernacular_P0_Pleaseindicateyouagreetothetermsbyselecting34IAgree3446 = 2131166048;
			
			public const int Vernacular_P0_Pleaseselectanimagesmallerthan5MB = 2131166049;
			
			public const int Vernacular_P0_Pleaseupdateyourpaymentinformation = 2131166050;
			
			public const int Vernacular_P0_Pop = 2131166051;
			
			public const int Vernacular_P0_Post = 2131166057;
			
			public const int Vernacular_P0_PosttoFacebook = 2131166058;
			
			public const int Vernacular_P0_PosttoTwitter = 2131166059;
			
			public const int Vernacular_P0_Prefernottosay = 2131166060;
			
			public const int Vernacular_P0_Pressandholdanyalbum44song44orplaylisttoaddittoyourQueue46 = 2131166061;
			
			public const int Vernacular_P0_Pressandholdanyalbumorsongandchoose34AddtoPlaylist34tocreateanewplaylist46 = 2131166062;
			
			public const int Vernacular_P0_Pressandholdtofavorite44download44share44andmore46 = 2131166063;
			
			public const int Vernacular_P0_Privacy = 2131166064;
			
			public const int Vernacular_P0_PrivacyPolicy = 2131166065;
			
			public const int Vernacular_P0_Profileupdated = 2131166066;
			
			public const int Vernacular_P0_Promoted = 2131166067;
			
			public const int Vernacular_P0_PublicPlaylist = 2131166068;
			
			public const int Vernacular_P0_Pulldowntorefresh = 2131166069;
			
			public const int Vernacular_P0_PushNotifications = 2131166070;
			
			public const int Vernacular_P0_Putsomemusicon46 = 2131166071;
			
			public const int Vernacular_P0_Queue = 2131166072;
			
			public const int Vernacular_P0_Quicklyfindastationtoplayinanygenre44frompoptoclassical46 = 2131166576;
			
			public const int Vernacular_P0_Quit = 2131166073;
			
			public const int Vernacular_P0_R38B = 2131166074;
			
			public const int Vernacular_P0_RECENTLISTENERS = 2131166081;
			
			public const int Vernacular_P0_RECENTLYPLAYED = 2131166083;
			
			public const int Vernacular_P0_RELATEDSTATIONS = 2131166091;
			
			public const int Vernacular_P0_Rate91product_name93 = 2131166075;
			
			public const int Vernacular_P0_SelbevioIntermediate = 2131166076;
			
			public const int Vernacular_P0_SelbevioLarge = 2131166077;
			
			public const int Vernacular_P0_SelbevioSmall = 2131166078;
			
			public const int Vernacular_P0_SelbevioSyncedPlaylists = 2131166079;
			
			public const int Vernacular_P0_RecentActivity = 2131166080;
			
			public const int Vernacular_P0_RecentlyAdded = 2131166082;
			
			public const int Vernacular_P0_Recommendations = 2131166084;
			
			public const int Vernacular_P0_Recommended = 2131166085;
			
			public const int Vernacular_P0_Redeem = 2131166086;
			
			public const int Vernacular_P0_RedeemGiftCard = 2131166087;
			
			public const int Vernacular_P0_Reggae = 2131166088;
			
			public const int Vernacular_P0_Registration = 2131166089;
			
			public const int Vernacular_P0_RelatedArtists = 2131166090;
			
			public const int Vernacular_P0_ReleaseDate = 2131166093;
			
			public const int Vernacular_P0_Released1230125on1231125 = 2131166092;
			
			public const int Vernacular_P0_Reload = 2131166094;
			
			public const int Vernacular_P0_Remindmelater = 2131166095;
			
			public const int Vernacular_P0_RemoveArtistfromFavorites = 2131166577;
			
			public const int Vernacular_P0_RemoveartistfromFavorites = 2131166096;
			
			public const int Vernacular_P0_RemovefromFavorites = 2131166097;
			
			public const int Vernacular_P0_RemovefromMobile = 2131166578;
			
			public const int Vernacular_P0_Removefrommobile = 2131166098;
			
			public const int Vernacular_P0_RemovefromthisPlaylist = 2131166579;
			
			public const int Vernacular_P0_Removefromthisplaylist = 2131166099;
			
			public const int Vernacular_P0_RemovelabelfromFavorites = 2131166100;
			
			public const int Vernacular_P0_Removesalldownloadsfromallyourdevices46 = 2131166101;
			
			public const int Vernacular_P0_Replaceall = 2131166102;
			
			public const int Vernacular_P0_RequestSent = 2131166103;
			
			public const int Vernacular_P0_RequiredUpdateAvailable = 2131166580;
			
			public const int Vernacular_P0_ResetDownloads = 2131166104;
			
			public const int Vernacular_P0_Resultsfor34123012534 = 2131166105;
			
			public const int Vernacular_P0_ResumeDownloads = 2131166581;
			
			public const int Vernacular_P0_Resumedownloads = 2131166106;
			
			public const int Vernacular_P0_Retry = 2131166107;
			
			public const int Vernacular_P0_Returntothepreviousscreen44thenpressandholdthemusicyouwanttodownload46 = 2131166108;
			
			public const int Vernacular_P0_Rock = 2131166109;
			
			public const int Vernacular_P0_SIGNIN = 2131166162;
			
			public const int Vernacular_P0_SIGNUP = 2131166170;
			
			public const int Vernacular_P0_SIMILARARTISTS = 2131166172;
			
			public const int Vernacular_P0_SIMILARTO = 2131166173;
			
			public const int Vernacular_P0_SIMILARTOMUSICYOU39VELIKED = 2131166175;
			
			public const int Vernacular_P0_SPONSORED = 2131166194;
			
			public const int Vernacular_P0_SPONSOREDALBUM = 2131166195;
			
			public const int Vernacular_P0_SPONSOREDPLAYLIST = 2131166196;
			
			public const int Vernacular_P0_SPONSOREDSTATION = 2131166197;
			
			public const int Vernacular_P0_SPONSOREDTRACK = 2131166198;
			
			public const int Vernacular_P0_STREAMING = 2131166227;
			
			public const int Vernacular_P0_SUBSCRIBED = 2131166232;
			
			public const int Vernacular_P0_Save = 2131166110;
			
			public const int Vernacular_P0_ScheduledMaintenance = 2131166111;
			
			public const int Vernacular_P0_Search = 2131166112;
			
			public const int Vernacular_P0_SearchMusic = 2131166115;
			
			public const int Vernacular_P0_SearchResults = 2131166116;
			
			public const int Vernacular_P0_Searchforanartist = 2131166113;
			
			public const int Vernacular_P0_Searchformusicorplayliststoaddtoyourfavorites46 = 2131166114;
			
			public const int Vernacular_P0_Seasonal = 2131166117;
			
			public const int Vernacular_P0_Seeallcomments = 2131166118;
			
			public const int Vernacular_P0_Seewhat39sTrending46 = 2131166582;
			
			public const int Vernacular_P0_SelectyourBirthYear = 2131166119;
			
			public const int Vernacular_P0_SelectyourGender = 2131166120;
			
			public const int Vernacular_P0_SendEmailto91product_name93Help = 2131166583;
			
			public const int Vernacular_P0_SendEmailtoSupport = 2131166123;
			
			public const int Vernacular_P0_SendasaText = 2131166121;
			
			public const int Vernacular_P0_Sende45mail = 2131166122;
			
			public const int Vernacular_P0_Sendinglog8230 = 2131166124;
			
			public const int Vernacular_P0_ServiceInaccessible = 2131166125;
			
			public const int Vernacular_P0_Set = 2131166126;
			
			public const int Vernacular_P0_Setcachepathto1230125 = 2131166127;
			
			public const int Vernacular_P0_Setcustompath = 2131166128;
			
			public const int Vernacular_P0_Setcustomstoragelocation = 2131166129;
			
			public const int Vernacular_P0_Setstoragelocation = 2131166130;
			
			public const int Vernacular_P0_Settings = 2131166131;
			
			public const int Vernacular_P0_Share = 2131166132;
			
			public const int Vernacular_P0_Share1230125 = 2131166133;
			
			public const int Vernacular_P0_ShareAs = 2131166134;
			
			public const int Vernacular_P0_Sharedalbum = 2131166135;
			
			public const int Vernacular_P0_Sharedartist = 2131166136;
			
			public const int Vernacular_P0_Sharedlabel = 2131166137;
			
			public const int Vernacular_P0_Sharedlivestation = 2131166138;
			
			public const int Vernacular_P0_Sharedplaylist = 2131166139;
			
			public const int Vernacular_P0_Sharedsong = 2131166140;
			
			public const int Vernacular_P0_Sharedstation = 2131166141;
			
			public const int Vernacular_P0_ShareonFacebook = 2131166142;
			
			public const int Vernacular_P0_ShareonTwitter = 2131166143;
			
			public const int Vernacular_P0_SharethisAlbum = 2131166144;
			
			public const int Vernacular_P0_SharethisArtist = 2131166145;
			
			public const int Vernacular_P0_SharethisLiveStation = 2131166146;
			
			public const int Vernacular_P0_SharethisPlaylist = 2131166147;
			
			public const int Vernacular_P0_SharethisSong = 2131166148;
			
			public const int Vernacular_P0_SharethisStation = 2131166149;
			
			public const int Vernacular_P0_Show = 2131166150;
			
			public const int Vernacular_P0_Show1230125 = 2131166151;
			
			public const int Vernacular_P0_Showmorealbums = 2131166153;
			
			public const int Vernacular_P0_Showmoreartists = 2131166154;
			
			public const int Vernacular_P0_Showmoreitems = 2131166155;
			
			public const int Vernacular_P0_Showmorelabels = 2131166156;
			
			public const int Vernacular_P0_Showmorepeople = 2131166157;
			
			public const int Vernacular_P0_Showmoreplaylists = 2131166158;
			
			public const int Vernacular_P0_Showmoresongs = 2131166159;
			
			public const int Vernacular_P0_Shuffle = 2131166160;
			
			public const int Vernacular_P0_SignIn = 2131166161;
			
			public const int Vernacular_P0_SignOutRequired = 2131166168;
			
			public const int Vernacular_P0_SignUp = 2131166169;
			
			public const int Vernacular_P0_Signin46 = 2131166163;
			
			public const int Vernacular_P0_Signingin464646 = 2131166164;
			
			public const int Vernacular_P0_Signingout464646 = 2131166165;
			
			public const int Vernacular_P0_Signout63 = 2131166166;
			
			public const int Vernacular_P0_Signoutofthisaccount = 2131166167;
			
			public const int Vernacular_P0_Signup46 = 2131166171;
			
			public const int Vernacular_P0_Similarto1230125 = 2131166174;
			
			public const int Vernacular_P0_SleepTimer = 2131166176;
			
			public const int Vernacular_P0_Sleeptimerdisabled46 = 2131166177;
			
			public const int Vernacular_P0_Sleeptimerset46 = 2131166178;
			
			public const int Vernacular_P0_Someoneaddssomethingtooneofmyplaylists = 2131166179;
			
			public const int Vernacular_P0_Someonecommentsononeofmyplaylists = 2131166180;
			
			public const int Vernacular_P0_Someonefavoritesoneofmyplaylists = 2131166181;
			
			public const int Vernacular_P0_Someonerepliestooneofmycomments = 2131166182;
			
			public const int Vernacular_P0_Someoneshareswithme = 2131166183;
			
			public const int Vernacular_P0_Someonestartsfollowingme = 2131166184;
			
			public const int Vernacular_P0_Song = 2131166185;
			
			public const int Vernacular_P0_Songadded = 2131166186;
			
			public const int Vernacular_P0_Songs = 2131166188;
			
			public const int Vernacular_P0_Songwriters47Folk = 2131166189;
			
			public const int Vernacular_P0_Sorry44butwecan39tnavigatetoastationbasedon123012546 = 2131166190;
			
			public const int Vernacular_P0_Sorry44therewasanerrorcreatingyourstation46 = 2131166191;
			
			public const int Vernacular_P0_Source = 2131166192;
			
			public const int Vernacular_P0_Specialencodingisnow123012533 = 2131166193;
			
			public const int Vernacular_P0_StartAlbumStation = 2131166584;
			
			public const int Vernacular_P0_StartArtistStation = 2131166204;
			
			public const int Vernacular_P0_StartLabelStation = 2131166212;
			
			public const int Vernacular_P0_StartPlaylistStation = 2131166585;
			
			public const int Vernacular_P0_StartSongStation = 2131166586;
			
			public const int Vernacular_P0_StartStation = 2131166217;
			
			public const int Vernacular_P0_StartTrial = 2131166219;
			
			public const int Vernacular_P0_Startaddingfavoritesviathe91product_name93mobileapp46 = 2131166201;
			
			public const int Vernacular_P0_Startalbumstation = 2131166202;
			
			public const int Vernacular_P0_Startartiststation = 2131166203;
			
			public const int Vernacular_P0_Startastation = 2131166205;
			
			public const int Vernacular_P0_Startdownloading46 = 2131166206;
			
			public const int Vernacular_P0_Starting123012546 = 2131166207;
			
			public const int Vernacular_P0_Startingastationbasedon1230125 = 2131166208;
			
			public const int Vernacular_P0_Startingdownload464646 = 2131166209;
			
			public const int Vernacular_P0_Startingsync464646 = 2131166210;
			
			public const int Vernacular_P0_Startingthe1230125station46 = 2131166211;
			
			public const int Vernacular_P0_Startlisteningfree46 = 2131166213;
			
			public const int Vernacular_P0_Startplayliststation = 2131166214;
			
			public const int Vernacular_P0_Startsongstation = 2131166215;
			
			public const int Vernacular_P0_Startstation = 2131166216;
			
			public const int Vernacular_P0_Starttrial = 2131166218;
			
			public const int Vernacular_P0_Station = 2131166220;
			
			public const int Vernacular_P0_StationOptions = 2131166587;
			
			public const int Vernacular_P0_Stationby1230125 = 2131166221;
			
			public const int Vernacular_P0_Stations = 2131166222;
			
			public const int Vernacular_P0_Stationsarealwaysfree46 = 2131166223;
			
			public const int Vernacular_P0_StoppedFollowing = 2131166224;
			
			public const int Vernacular_P0_Storage = 2131166225;
			
			public const int Vernacular_P0_Streamanysong44album44orplaylist = 2131166226;
			
			public const int Vernacular_P0_Stumped63Pickapopularartist46 = 2131166228;
			
			public const int Vernacular_P0_SubmitAppLog = 2131166229;
			
			public const int Vernacular_P0_SubmitLog = 2131166230;
			
			public const int Vernacular_P0_Subscribe = 2131166231;
			
			public const int Vernacular_P0_SubscriptionConfirmation = 2131166233;
			
			public const int Vernacular_P0_Success = 2131166234;
			
			public const int Vernacular_P0_Success33 = 2131166235;
			
			public const int Vernacular_P0_SuggestedAlbums = 2131166236;
			
			public const int Vernacular_P0_SuggestedArtistStationsfromListenedToArtist = 2131166237;
			
			public const int Vernacular_P0_SuggestedGenreStationsfromListenedToArtist = 2131166238;
			
			public const int Vernacular_P0_SuggestedListenedToAlbum = 2131166239;
			
			public const int Vernacular_P0_SuggestedNewReleases = 2131166240;
			
			public const int Vernacular_P0_SuggestedPlaylists = 2131166241;
			
			public const int Vernacular_P0_SuggestedPromoted = 2131166242;
			
			public const int Vernacular_P0_SuggestedSeasonal = 2131166243;
			
			public const int Vernacular_P0_SuggestedStations = 2131166244;
			
			public const int Vernacular_P0_Summary = 2131166245;
			
			public const int Vernacular_P0_Sync = 2131166246;
			
			public const int Vernacular_P0_SyncedPlaylists = 2131166248;
			
			public const int Vernacular_P0_SyncedmusicisnowDownloads46Youcanmanageallthemusicyoudownloadedforofflinelisteningrighthere46Seewhatyou39vedownloaded44orremovemusictofreeupspace46 = 2131166247;
			
			public const int Vernacular_P0_Syncedplaylistsrefreshed33 = 2131166249;
			
			public const int Vernacular_P0_TOPALBUMS = 2131166298;
			
			public const int Vernacular_P0_TOPSONGS = 2131166303;
			
			public const int Vernacular_P0_TOURDATES = 2131166304;
			
			public const int Vernacular_P0_TUNESTATION = 2131166319;
			
			public const int Vernacular_P0_Takeamomenttorate91product_name9346 = 2131166250;
			
			public const int Vernacular_P0_Tapthehearticontofavoriteanysong44artist44album44station44orplaylist46You39llfindallyourfavoritesrighthere8212andthemoreyoufavorite44themorepersonalized91product_name93willbe46 = 2131166251;
			
			public const int Vernacular_P0_Taptoplayhereinstead = 2131166252;
			
			public const int Vernacular_P0_Tellus1230125ofyourfavoriteartiststounlockandstartpersonalizingyourstation46 = 2131166253;
			
			public const int Vernacular_P0_TemporarilyUnavailable = 2131166254;
			
			public const int Vernacular_P0_Terms = 2131166255;
			
			public const int Vernacular_P0_TermsofService = 2131166256;
			
			public const int Vernacular_P0_ThankYou33 = 2131166257;
			
			public const int Vernacular_P0_Thankyouforhelpingustroubleshootandimprove91product_name9346 = 2131166258;
			
			public const int Vernacular_P0_Theapplication34123012534wouldliketoaccessyour91product_name93account46 = 2131166259;
			
			public const int Vernacular_P0_Themusicmostpopularrightnow44combiningHeavyRotationandTopCharts46 = 2131166588;
			
			public const int Vernacular_P0_Themusicwillnotbere45synced44butisbeingconvertedtoanewformat46Text45onlyinformationwillbere45synced46 = 2131166260;
			
			public const int Vernacular_P0_Themusicyoudownloadforofflinelistening44bytappingthedownloadicononanysong44album44orplaylist44canbemanagedrighthere46 = 2131166261;
			
			public const int Vernacular_P0_Thepasswordsyouentereddidnotmatch46 = 2131166262;
			
			public const int Vernacular_P0_Thepasswordyouenteredistooshort46 = 2131166263;
			
			public const int Vernacular_P0_Thepathyouentermustexistfor91product_name93tocachecontent46Thisisanexperimentalfeature46 = 2131166264;
			
			public const int Vernacular_P0_Therearenoresultsthatmatchyoursearch46 = 2131166265;
			
			public const int Vernacular_P0_Thereisanissuewithyourpaymentmethod44andwewereunabletobillyouraccount46Tocontinueenjoying91product_name9344pleaseupdateyourpaymentinformationonthe91product_name93website46 = 2131166266;
			
			public const int Vernacular_P0_Therewasanerroraccessingyourdownloadedmusic46Pleasesignoutandlogbackin44thenre45downloadtoyourdevice46 = 2131166267;
			
			public const int Vernacular_P0_Therewasanerroraddingthestationtoyourfavorites = 2131166268;
			
			public const int Vernacular_P0_Therewasanerroraddingtoyourfavorites = 2131166269;
			
			public const int Vernacular_P0_Therewasanerrordecoding1230125 = 2131166589;
			
			public const int Vernacular_P0_Therewasanerrorextracting1230125 = 2131166590;
			
			public const int Vernacular_P0_Therewasanerrorloading1230125 = 2131166591;
			
			public const int Vernacular_P0_Therewasanerrorplaying1230125 = 2131166592;
			
			public const int Vernacular_P0_Therewasanerrorremovingfromyourfavorites = 2131166270;
			
			public const int Vernacular_P0_Therewasanerrorremovingthestationfromyourfavorites = 2131166271;
			
			public const int Vernacular_P0_Therewasaproblemdeletingthisplaylist46 = 2131166272;
			
			public const int Vernacular_P0_Therewasaproblemplayingthissong46 = 2131166273;
			
			public const int Vernacular_P0_Therewasaproblemplayingthisstation46 = 2131166274;
			
			public const int Vernacular_P0_Therewasaproblemwiththeemailsubmission46Pleasetryagain46 = 2131166275;
			
			public const int Vernacular_P0_Thesesettingsdonotaffectofflineplayback46 = 2131166276;
			
			public const int Vernacular_P0_Thesleeptimerisnotavailablewhenplayingremotely46 = 2131166277;
			
			public const int Vernacular_P0_TheuserIDorpasswordyouentereddoesnotmatchourrecords46Pleasetryagain46 = 2131166278;
			
			public const int Vernacular_P0_ThisWeek = 2131166290;
			
			public const int Vernacular_P0_Thisalbumhasover1230125songs = 2131166279;
			
			public const int Vernacular_P0_Thisalbumwillbedownloadedwhenyou39reconnectedtoWi45Fi44butyoucanlistentoitnow46 = 2131166280;
			
			public const int Vernacular_P0_Thisalbumwillbedownloadedwhenyou8217reconnectedtoWi45Fi44butyoucanlistentoitnow46 = 2131166281;
			
			public const int Vernacular_P0_Thisartistiscurrentlyunavailable46 = 2131166282;
			
			public const int Vernacular_P0_Thisplaylisthasover1230125songs = 2131166283;
			
			public const int Vernacular_P0_Thisplaylistwillbedownloadedwhenyou39reconnectedtoWi45Fi44butyoucanlistentoitnow46 = 2131166284;
			
			public const int Vernacular_P0_Thisplaylistwillbedownloadedwhenyou8217reconnectedtoWi45Fi44butyoucanlistentoitnow46 = 2131166285;
			
			public const int Vernacular_P0_Thissongcan39tbedownloaded = 2131166286;
			
			public const int Vernacular_P0_Thissongwillbedownloadedwhenyou39reconnectedtoWi45Fi44butyoucanlistentoitnow46 = 2131166287;
			
			public const int Vernacular_P0_Thissongwillbedownloadedwhenyou8217reconnectedtoWi45Fi44butyoucanlistentoitnow46 = 2131166288;
			
			public const int Vernacular_P0_Thisstationisnotavailableinyourarea46 = 2131166289;
			
			public const int Vernacular_P0_Title = 2131166291;
			
			public const int Vernacular_P0_Toavoidexcessdatacharges44checkyourmobileratesbeforeenablingautomaticdownloads46 = 2131166292;
			
			public const int Vernacular_P0_Tochangeyoursoundquality44connecttoWi45Fiorupdateyourdownloadssettingstoallowcellulardownloads46 = 2131166293;
			
			public const int Vernacular_P0_Tochangeyoursoundquality44pleaseupdateyourdownloadssettingstoallowdownloads46 = 2131166294;
			
			public const int Vernacular_P0_Toensureyouonlypayforonesubscription44tapManagetovisittheiTunesStoreandturnoffAuto45Renewalonyourold91product_name9391plus_upsell_name93subscription46 = 2131166295;
			
			public const int Vernacular_P0_ToggleArtwork = 2131166296;
			
			public const int Vernacular_P0_TopAlbums = 2131166297;
			
			public const int Vernacular_P0_TopAlbumsStation = 2131166300;
			
			public const int Vernacular_P0_TopAlbumsisthemusicpopularwiththepeopleyoufollow46Asyoufollowfriends44artists44andothermusiclovers44you8217llstarttoseethealbumsthey8217replayingthemost46 = 2131166299;
			
			public const int Vernacular_P0_TopArtists = 2131166301;
			
			public const int Vernacular_P0_TopCharts = 2131166302;
			
			public const int Vernacular_P0_Trending = 2131166305;
			
			public const int Vernacular_P0_Trial451230125daysremaining = 2131166306;
			
			public const int Vernacular_P0_Trial45EndsToday = 2131166307;
			
			public const int Vernacular_P0_Trial45EndsTomorrow = 2131166308;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedandskipallyouwant46 = 2131166309;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedtodownloadmusic46 = 2131166310;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedtofullytunethisstation = 2131166593;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedtofullytunethisstation46 = 2131166311;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedtolistenoffline46 = 2131166312;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedtoplayalbumsandplaylists46 = 2131166313;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedtoplayanysong44anytime46 = 2131166314;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedtoplayartist45onlystations46 = 2131166594;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedtoplayfavorites45onlystations46 = 2131166595;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedtoreplaysongs46 = 2131166315;
			
			public const int Vernacular_P0_Try91product_name93Unlimitedtoturnongaplessplayback46 = 2131166316;
			
			public const int Vernacular_P0_TryAgain = 2131166317;
			
			public const int Vernacular_P0_Tryithere46 = 2131166318;
			
			public const int Vernacular_P0_TurnOffAllPushNotifications = 2131166596;
			
			public const int Vernacular_P0_TurnOnAllPushNotifications = 2131166597;
			
			public const int Vernacular_P0_TurnStationOff = 2131166322;
			
			public const int Vernacular_P0_Turnoffallpushnotifications = 2131166320;
			
			public const int Vernacular_P0_Turnonallpushnotifications = 2131166321;
			
			public const int Vernacular_P0_TwoWeeksAgo = 2131166323;
			
			public const int Vernacular_P0_UNAVAILABLE = 2131166330;
			
			public const int Vernacular_P0_UNKNOWN = 2131166333;
			
			public const int Vernacular_P0_UnabletoCastto123012546Pleasecheckyourconnectionortryagainlater46 = 2131166324;
			
			public const int Vernacular_P0_Unabletodownload = 2131166325;
			
			public const int Vernacular_P0_Unabletodownload1230125song = 2131166326;
			
			public const int Vernacular_P0_Unabletoplaydownloadedmusic = 2131166328;
			
			public const int Vernacular_P0_Unabletoprocesssubscription = 2131166329;
			
			public const int Vernacular_P0_Unavailableforstreaming = 2131166331;
			
			public const int Vernacular_P0_Unfollow = 2131166332;
			
			public const int Vernacular_P0_Unknown = 2131166598;
			
			public const int Vernacular_P0_Unknownplaybackerrorfor1230125 = 2131166599;
			
			public const int Vernacular_P0_Unlock1230125 = 2131166334;
			
			public const int Vernacular_P0_Unplugyourphonefromyourcomputerorturnoffmassstorageinordertouseofflineplayback46 = 2131166335;
			
			public const int Vernacular_P0_UnreliableInternetconnection46 = 2131166336;
			
			public const int Vernacular_P0_Update = 2131166600;
			
			public const int Vernacular_P0_UpdateAvailable = 2131166601;
			
			public const int Vernacular_P0_Updatenow = 2131166340;
			
			public const int Vernacular_P0_UpdatingSyncedMusic = 2131166341;
			
			public const int Vernacular_P0_Upgrade = 2131166342;
			
			public const int Vernacular_P0_UpgradeNow = 2131166346;
			
			public const int Vernacular_P0_Upgradeandskipallyouwant46 = 2131166343;
			
			public const int Vernacular_P0_Upgradeforunlimiteddownloads46 = 2131166344;
			
			public const int Vernacular_P0_Upgradenow = 2131166345;
			
			public const int Vernacular_P0_Upgradeto91product_name93Select = 2131166347;
			
			public const int Vernacular_P0_Upgradeto91product_name93Unlimited = 2131166348;
			
			public const int Vernacular_P0_Upgradeto91product_name93Unlimited44andget1230125daysfree46 = 2131166349;
			
			public const int Vernacular_P0_Upgradeto91product_name93Unlimited44andkeepasmanyasyouwant46 = 2131166350;
			
			public const int Vernacular_P0_Upgradeto91product_name93Unlimited44andkeepasmanydownloadsasyouwant46 = 2131166351;
			
			public const int Vernacular_P0_Upgradeto91product_name93Unlimited44andkeepasmuchmusicasyouwant46 = 2131166352;
			
			public const int Vernacular_P0_Upgradeto91product_name93Unlimitedtodownloadanyplaylist46 = 2131166353;
			
			public const int Vernacular_P0_Upgradeto91product_name93Unlimitedtolistenoffline46 = 2131166354;
			
			public const int Vernacular_P0_Upgradetodownloadmusic46 = 2131166355;
			
			public const int Vernacular_P0_Upgradetofullytunethisstation46 = 2131166356;
			
			public const int Vernacular_P0_Upgradetogetmoreoutof91product_name9346 = 2131166357;
			
			public const int Vernacular_P0_Upgradetolistenoffline = 2131166358;
			
			public const int Vernacular_P0_Upgradetolistenoffline46 = 2131166359;
			
			public const int Vernacular_P0_Upgradetoplayalbumsandplaylists46 = 2131166360;
			
			public const int Vernacular_P0_Upgradetoplayanysong44anytime46 = 2131166361;
			
			public const int Vernacular_P0_Upgradetoplayartist45onlystations46 = 2131166602;
			
			public const int Vernacular_P0_Upgradetoplayfavorites45onlystations46 = 2131166603;
			
			public const int Vernacular_P0_Upgradetoreplaysongs46 = 2131166362;
			
			public const int Vernacular_P0_Upgradetoturnongaplessplayback46 = 2131166363;
			
			public const int Vernacular_P0_User = 2131166364;
			
			public const int Vernacular_P0_UsersList = 2131166365;
			
			public const int Vernacular_P0_VIEWPROFILE = 2131166369;
			
			public const int Vernacular_P0_VIRTUALIZER = 2131166372;
			
			public const int Vernacular_P0_VariousArtists = 2131166366;
			
			public const int Vernacular_P0_Version1230125 = 2131166367;
			
			public const int Vernacular_P0_ViewProfile = 2131166368;
			
			public const int Vernacular_P0_ViewthisAlbum = 2131166604;
			
			public const int Vernacular_P0_Viewthisalbum = 2131166370;
			
			public const int Vernacular_P0_Virtualizer = 2131166371;
			
			public const int Vernacular_P0_VisitHelpCenter = 2131166373;
			
			public const int Vernacular_P0_Visitthe91product_name93HelpCenter = 2131166374;
			
			public const int Vernacular_P0_Waitingtodownload1230125song = 2131166375;
			
			public const int Vernacular_P0_Wanttokeepplayingad45freestations44plusalbums44songs44andplaylists63 = 2131166377;
			
			public const int Vernacular_P0_We39vesentaconfirmationemailto = 2131166378;
			
			public const int Vernacular_P0_We39vestartedanalbum45basedstationforyou46 = 2131166379;
			
			public const int Vernacular_P0_We39vestartedaplaylist45basedstationforyou46 = 2131166380;
			
			public const int Vernacular_P0_We39vestartedasong45basedstationforyou46 = 2131166381;
			
			public const int Vernacular_P0_We39vestartedastation46 = 2131166382;
			
			public const int Vernacular_P0_Wedon39thaveanyrecommendationsforyou46 = 2131166383;
			
			public const int Vernacular_P0_WelcomeHome46 = 2131166605;
			
			public const int Vernacular_P0_Welcometo91product_name93 = 2131166384;
			
			public const int Vernacular_P0_Wewillfirstsendamessagetoverifytheaddressyouprovide46Clickthelinkinthemessagetofinishsigningup46Youcandothisfromyourcomputerormobiledevice46 = 2131166385;
			
			public const int Vernacular_P0_Whatdoyouwanttolistento63 = 2131166386;
			
			public const int Vernacular_P0_Wi45FiConnectionNeeded = 2131166388;
			
			public const int Vernacular_P0_Wi45FiOnly = 2131166390;
			
			public const int Vernacular_P0_Wi45FiSoundQuality = 2131166391;
			
			public const int Vernacular_P0_Wi45FiandCellular = 2131166387;
			
			public const int Vernacular_P0_Wi45Fionly = 2131166389;
			
			public const int Vernacular_P0_World = 2131166393;
			
			public const int Vernacular_P0_Writeacomment = 2131166394;
			
			public const int Vernacular_P0_Writeacomment464646 = 2131166395;
			
			public const int Vernacular_P0_Writeadescription464646 = 2131166396;
			
			public const int Vernacular_P0_YOURMUSIC = 2131166609;
			
			public const int Vernacular_P0_YOURS = 2131166484;
			
			public const int Vernacular_P0_Yes44reset = 2131166397;
			
			public const int Vernacular_P0_You = 2131166398;
			
			public const int Vernacular_P0_You39llreachyour1230125songdownloadlimitforthedaybydownloadingthisalbum46Areyousureyouwanttodothis63 = 2131166399;
			
			public const int Vernacular_P0_You39llreachyour1230125songdownloadlimitforthedaybydownloadingthisplaylist46Areyousureyouwanttodothis63 = 2131166400;
			
			public const int Vernacular_P0_You39llreachyour1230125songdownloadlimitforthedaybydownloadingthissong46Areyousureyouwanttodothis63 = 2131166401;
			
			public const int Vernacular_P0_You39llreachyourdownloadlimitforthedaybydownloadingthisalbum46Areyousureyouwanttodothis63 = 2131166402;
			
			public const int Vernacular_P0_You39llreachyourdownloadlimitforthedaybydownloadingthisplaylist46Areyousureyouwanttodothis63 = 2131166403;
			
			public const int Vernacular_P0_You39llreachyourdownloadlimitforthedaybydownloadingthissong46Areyousureyouwanttodothis63 = 2131166404;
			
			public const int Vernacular_P0_You39renolongerproperlyauthenticated46Pleasesigninagainandre45syncyourmusic46 = 2131166405;
			
			public const int Vernacular_P0_You39veexceeded1230125downloads46 = 2131166406;
			
			public const int Vernacular_P0_You39vereached1230125downloads = 2131166407;
			
			public const int Vernacular_P0_You39vereachedyour1230125songdownloadlimitfortheday46Youcandownloadmoretomorrow46 = 2131166408;
			
			public const int Vernacular_P0_You39vereachedyourdownloadlimitfortheday46Youcandownloadmoretomorrow46 = 2131166409;
			
			public const int Vernacular_P0_You441230125and1otherlikethis46 = 2131166410;
			
			public const int Vernacular_P0_Youand1230125likethis46 = 2131166413;
			
			public const int Vernacular_P0_Youand1otherlikethis46 = 2131166414;
			
			public const int Vernacular_P0_Youaren39tfollowinganybody46 = 2131166416;
			
			public const int Vernacular_P0_Youaren39tfollowinganyoneyet46 = 2131166419;
			
			public const int Vernacular_P0_Youarenowfollowing123012546 = 2131166420;
			
			public const int Vernacular_P0_Youarenowfollowing1230125and123112546 = 2131166421;
			
			public const int Vernacular_P0_Youarenowsubscribedto91product_name93Unlimited33Enjoythemusic33 = 2131166422;
			
			public const int Vernacular_P0_Youaresignedinto91product_name93as58 = 2131166423;
			
			public const int Vernacular_P0_Youcankeep1230125downloadsatatime44sothiswillreplaceallyourdownloads46 = 2131166424;
			
			public const int Vernacular_P0_Youcanredeemyourgiftcardnow46 = 2131166425;
			
			public const int Vernacular_P0_Youcanreplaceyour1230125downloadsonceaday46Anynewsongsyoudownloadautomaticallyreplacetheoldestones46 = 2131166426;
			
			public const int Vernacular_P0_Youcansharewith91product_name93userswhentheyfollowyou46 = 2131166427;
			
			public const int Vernacular_P0_Youcansigninto91product_name93withyouraccountinfo46 = 2131166428;
			
			public const int Vernacular_P0_Youdon39thaveanInternetconnection46 = 2131166429;
			
			public const int Vernacular_P0_Youdon39thaveanyactivity46 = 2131166430;
			
			public const int Vernacular_P0_Youdon39thaveanyofflineplaylists46 = 2131166433;
			
			public const int Vernacular_P0_Youdon39thaveanyplaylists46 = 2131166436;
			
			public const int Vernacular_P0_Youhave1230125skipleft46 = 2131166439;
			
			public const int Vernacular_P0_Youhavebeenloggedoutasourtokenhasexpired46 = 2131166441;
			
			public const int Vernacular_P0_Youhavebeenloggedoutbecauseyoustartedplayingfromanotherlocation46Youcanresumefromthislocationbylogginginagain46 = 2131166442;
			
			public const int Vernacular_P0_Youhaven39tplayedanymusic46 = 2131166443;
			
			public const int Vernacular_P0_Youhaven8217tcreatedanyplaylistsyet46 = 2131166446;
			
			public const int Vernacular_P0_Youhaven8217tlistenedtoanythingyet46 = 2131166447;
			
			public const int Vernacular_P0_Youhavenoskipsleft46 = 2131166448;
			
			public const int Vernacular_P0_Youhavenosyncedplaylists46 = 2131166449;
			
			public const int Vernacular_P0_Youlikethis46 = 2131166450;
			
			public const int Vernacular_P0_YoumayrevokeaccessatanytimebyvisitingyourSettingspageat1091website_url93 = 2131166451;
			
			public const int Vernacular_P0_Youmustacceptthetermsofserviceinordertousethe91product_name93service46 = 2131166452;
			
			public const int Vernacular_P0_Youmustenteryouremailaddress = 2131166453;
			
			public const int Vernacular_P0_Youmustenteryouremailaddressandpassword46 = 2131166454;
			
			public const int Vernacular_P0_Youmustfilloutalloftheformfields46 = 2131166455;
			
			public const int Vernacular_P0_Youmusthavean91product_name93Unlimitedsubscriptioninordertousethemobileapps46Youcurrentlyhavean91product_name93Websubscription46Youcancontinuetousethemobileapponlytolistento30secondpreviewclips46Pleaseupgradeyoursubscriptiontousethemobileapp39sfullfeatures46 = 2131166456;
			
			public const int Vernacular_P0_Youmustverifyyournewpassword = 2131166457;
			
			public const int Vernacular_P0_Your1230125songstoplayanytime = 2131166458;
			
			public const int Vernacular_P0_Your91product_name93Unlimitedtrialhasended46 = 2131166459;
			
			public const int Vernacular_P0_YourCollectionStation = 2131166461;
			
			public const int Vernacular_P0_YourDeviceisFull = 2131166468;
			
			public const int Vernacular_P0_YourDownloadsStation = 2131166607;
			
			public const int Vernacular_P0_YourFacebookfriend1230125ison91product_name9346 = 2131166473;
			
			public const int Vernacular_P0_YourNetwork = 2131166480;
			
			public const int Vernacular_P0_YourStations = 2131166492;
			
			public const int Vernacular_P0_YourTopAlbums = 2131166493;
			
			public const int Vernacular_P0_YourTwitterfriend1230125ison91product_name9346 = 2131166496;
			
			public const int Vernacular_P0_Yourauthenticationhasexpired44pleaseloginagain46 = 2131166460;
			
			public const int Vernacular_P0_Yourcollection44evolved46 = 2131166606;
			
			public const int Vernacular_P0_Yourcomplimentarysubscriptioncreditendstoday46Subscribetokeeplisteningtomusic33 = 2131166462;
			
			public const int Vernacular_P0_Yourcomplimentarysubscriptioncreditendstoday46Visit91website_url93fromyourcomputerformoreinformation44orsubscribenow33 = 2131166463;
			
			public const int Vernacular_P0_Yourcomplimentarysubscriptioncreditendstomorrow46Subscribetokeeplisteningtomusic33 = 2131166464;
			
			public const int Vernacular_P0_Yourcomplimentarysubscriptioncreditendstomorrow46Visit91website_url93fromyourcomputerformoreinformation44orsubscribenow33 = 2131166465;
			
			public const int Vernacular_P0_Yourconnectionhasbeenlost46TryconnectingtoWi45Fioracellularnetworktouse91product_name9346 = 2131166466;
			
			public const int Vernacular_P0_Yourdevicecannotcurrentlysendamessage46 = 2131166467;
			
			public const int Vernacular_P0_Yourdownloadsonshuffle = 2131166469;
			
			public const int Vernacular_P0_Yourdownloadswereremovedbecauseyouexceededthelimitof1230125devices46Youcanre45downloadthemnow46 = 2131166470;
			
			public const int Vernacular_P0_Youremail = 2131166471;
			
			public const int Vernacular_P0_Youremailorusername = 2131166472;
			
			public const int Vernacular_P0_Yourfreetrialends123012546Subscribetokeeplisteningtomusic33 = 2131166474;
			
			public const int Vernacular_P0_Yourfreetrialends123012546Visit91website_url93fromyourcomputerformoreinformation44orsubscribenow33 = 2131166475;
			
			public const int Vernacular_P0_Yourfreetrialendstomorrow46Subscribetokeeplisteningtomusic33 = 2131166476;
			
			public const int Vernacular_P0_Yourfreetrialendstomorrow46Visit91website_url93fromyourcomputerformoreinformation44orsubscribenow33 = 2131166477;
			
			public const int Vernacular_P0_Yourfreetrialisendingtoday46Subscribetokeeplisteningtomusic33 = 2131166478;
			
			public const int Vernacular_P0_Yourfreetrialisendingtoday46Visit91website_url93fromyourcomputerformoreinformation44orsubscribenow33 = 2131166479;
			
			public const int Vernacular_P0_Yourheavyrotationisaselectionofyourtopalbums46 = 2131166608;
			
			public const int Vernacular_P0_Yournetwork39sactivityisbasedonpeopleyoufollow46 = 2131166481;
			
			public const int Vernacular_P0_Yournetwork39sheavyrotationisaselectionofyourfriends39topalbums46 = 2131166610;
			
			public const int Vernacular_P0_Yourplaylistnamecannotbe344634or34464634 = 2131166482;
			
			public const int Vernacular_P0_Yours = 2131166483;
			
			public const int Vernacular_P0_Yoursearchhadnoresults46 = 2131166485;
			
			public const int Vernacular_P0_Yoursettingswillnotallowthisalbumtobedownloaded44butyoucanlistentoitnow46 = 2131166488;
			
			public const int Vernacular_P0_Yoursettingswillnotallowthisplaylisttobedownloaded44butyoucanlistentoitnow46 = 2131166489;
			
			public const int Vernacular_P0_Yoursettingswillnotallowthissongtobedownloaded44butyoucanlistentoitnow46 = 2131166490;
			
			public const int Vernacular_P0_Yourstationisalwaysevolving46Keepplayingandfavoritingtoupdatethesoundofyourstation46 = 2131166491;
			
			public const int Vernacular_P0_Yourtrialhasended46Subscribeandget1230125moredaysfree46 = 2131166494;
			
			public const int Vernacular_P0_Yourtrialof91product_name93mobileaccessstartsnow46Enjoyunlimitedmusiconyourmobiledevices46 = 2131166495;
			
			public const int Vernacular_P0_Youshouldonlyallowapplicationsthatyoutrusttoaccessyour91product_name93account46 = 2131166497;
			
			public const int Vernacular_P0_Youwillbenotifiedwhen91product_name93isavailableinyourcountry46 = 2131166498;
			
			public const int Vernacular_P0_Youwillneedtore45downloadyourmusicuponsigningbackin46 = 2131166499;
			
			public const int Vernacular_P0_by1230125 = 2131165688;
			
			public const int Vernacular_P0_e46g46Pop44Drake44Maroon5 = 2131165787;
			
			public const int Vernacular_P0_off = 2131165992;
			
			public const int Vernacular_P0_on = 2131165997;
			
			public const int Vernacular_P0_orenjoyfreestations = 2131166009;
			
			public const int Vernacular_P0_updated123012539splaylist46 = 2131166337;
			
			public const int Vernacular_P0_withalinktofinishyourregistration46 = 2131166392;
			
			public const int Vernacular_P0_you64example46com = 2131166412;
			
			public const int Vernacular_P1_1230125451231125song = 2131165468;
			
			public const int Vernacular_P1_1230125Minute = 2131165543;
			
			public const int Vernacular_P1_1230125album = 2131165476;
			
			public const int Vernacular_P1_1230125and1otherlikethis46 = 2131165486;
			
			public const int Vernacular_P1_1230125artist = 2131165488;
			
			public const int Vernacular_P1_1230125comment = 2131165492;
			
			public const int Vernacular_P1_1230125dayago = 2131165499;
			
			public const int Vernacular_P1_1230125dayofsubscriptioncreditremaining = 2131165501;
			
			public const int Vernacular_P1_1230125download = 2131165509;
			
			public const int Vernacular_P1_1230125favorite = 2131165512;
			
			public const int Vernacular_P1_1230125hourago = 2131165530;
			
			public const int Vernacular_P1_1230125minute = 2131165541;
			
			public const int Vernacular_P1_1230125minuteago = 2131165545;
			
			public const int Vernacular_P1_1230125monthago = 2131165547;
			
			public const int Vernacular_P1_1230125person = 2131165551;
			
			public const int Vernacular_P1_1230125personlikesthis46 = 2131165553;
			
			public const int Vernacular_P1_1230125playlist = 2131165555;
			
			public const int Vernacular_P1_1230125secondago = 2131165559;
			
			public const int Vernacular_P1_1230125song = 2131165567;
			
			public const int Vernacular_P1_1230125station = 2131165572;
			
			public const int Vernacular_P1_1230125weekago = 2131165581;
			
			public const int Vernacular_P1_Downloaded1230125song = 2131165767;
			
			public const int Vernacular_P1_Downloading1230125song = 2131165770;
			
			public const int Vernacular_P1_Show1230125 = 2131166152;
			
			public const int Vernacular_P1_Songadded = 2131166187;
			
			public const int Vernacular_P1_Unabletodownload1230125song = 2131166327;
			
			public const int Vernacular_P1_Waitingtodownload1230125song = 2131166376;
			
			public const int Vernacular_P1_You441230125and1otherlikethis46 = 2131166411;
			
			public const int Vernacular_P1_Youand1otherlikethis46 = 2131166415;
			
			public const int Vernacular_P1_Youhave1230125skipleft46 = 2131166440;
			
			public const int Vernacular_P2_1230125451231125song = 2131166501;
			
			public const int Vernacular_P2_1230125Minute = 2131166512;
			
			public const int Vernacular_P2_1230125album = 2131166502;
			
			public const int Vernacular_P2_1230125and1otherlikethis46 = 2131166503;
			
			public const int Vernacular_P2_1230125artist = 2131166504;
			
			public const int Vernacular_P2_1230125comment = 2131166505;
			
			public const int Vernacular_P2_1230125dayago = 2131166506;
			
			public const int Vernacular_P2_1230125dayofsubscriptioncreditremaining = 2131166507;
			
			public const int Vernacular_P2_1230125download = 2131166508;
			
			public const int Vernacular_P2_1230125favorite = 2131166509;
			
			public const int Vernacular_P2_1230125hourago = 2131166510;
			
			public const int Vernacular_P2_1230125minute = 2131166511;
			
			public const int Vernacular_P2_1230125minuteago = 2131166513;
			
			public const int Vernacular_P2_1230125monthago = 2131166514;
			
			public const int Vernacular_P2_1230125person = 2131166515;
			
			public const int Vernacular_P2_1230125personlikesthis46 = 2131166516;
			
			public const int Vernacular_P2_1230125playlist = 2131166517;
			
			public const int Vernacular_P2_1230125secondago = 2131166518;
			
			public const int Vernacular_P2_1230125song = 2131166519;
			
			public const int Vernacular_P2_1230125station = 2131166520;
			
			public const int Vernacular_P2_1230125weekago = 2131166521;
			
			public const int Vernacular_P2_Downloaded1230125song = 2131166522;
			
			public const int Vernacular_P2_Downloading1230125song = 2131166523;
			
			public const int Vernacular_P2_Show1230125 = 2131166524;
			
			public const int Vernacular_P2_Songadded = 2131166525;
			
			public const int Vernacular_P2_Unabletodownload1230125song = 2131166526;
			
			public const int Vernacular_P2_Waitingtodownload1230125song = 2131166527;
			
			public const int Vernacular_P2_You441230125and1otherlikethis46 = 2131166528;
			
			public const int Vernacular_P2_Youand1otherlikethis46 = 2131166529;
			
			public const int Vernacular_P2_Youhave1230125skipleft46 = 2131166530;
			
			public const int abc_action_bar_home_description = 2131165191;
			
			public const int abc_action_bar_up_description = 2131165192;
			
			public const int abc_action_menu_overflow_description = 2131165193;
			
			public const int abc_action_mode_done = 2131165190;
			
			public const int abc_activity_chooser_view_see_all = 2131165200;
			
			public const int abc_activitychooserview_choose_application = 2131165199;
			
			public const int abc_searchview_description_clear = 2131165196;
			
			public const int abc_searchview_description_query = 2131165195;
			
			public const int abc_searchview_description_search = 2131165194;
			
			public const int abc_searchview_description_submit = 2131165197;
			
			public const int abc_searchview_description_voice = 2131165198;
			
			public const int abc_shareactionprovider_share_with = 2131165202;
			
			public const int abc_shareactionprovider_share_with_application = 2131165201;
			
			public const int account_section_header = 2131165335;
			
			public const int activity = 2131165275;
			
			public const int ad = 2131165413;
			
			public const int ad_interruption_text = 2131165414;
			
			public const int add_to_playlist = 2131165294;
			
			public const int additional_section_header = 2131165339;
			
			public const int adventerous = 2131165412;
			
			public const int album_list = 2131165279;
			
			public const int allow = 2131165305;
			
			public const int allow_downloads = 2131165347;
			
			public const int app_name = 2131165239;
			
			public const int artist_details = 2131165281;
			
			public const int artist_only = 2131165411;
			
			public const int audio_effects = 2131165419;
			
			public const int audio_fx_section_header = 2131165418;
			
			public const int auth_client_needs_enabling_title = 2131165224;
			
			public const int auth_client_needs_installation_title = 2131165225;
			
			public const int auth_client_needs_update_title = 2131165226;
			
			public const int auth_client_play_services_err_notification_msg = 2131165227;
			
			public const int auth_client_requested_by_msg = 2131165228;
			
			public const int auth_client_using_bad_version_title = 2131165223;
			
			public const int authorize_app = 2131165283;
			
			public const int autoplay_description = 2131165410;
			
			public const int bass_boost = 2131165420;
			
			public const int birthdate = 2131165321;
			
			public const int birthdate_hint = 2131165322;
			
			public const int cancel = 2131165392;
			
			public const int cellular_quality = 2131165342;
			
			public const int choose_which_listeners = 2131165435;
			
			public const int collection = 2131165269;
			
			public const int com_facebook_choose_friends = 2131165257;
			
			public const int com_facebook_dialogloginactivity_ok_button = 2131165240;
			
			public const int com_facebook_image_download_unknown_error = 2131165268;
			
			public const int com_facebook_internet_permission_error_message = 2131165261;
			
			public const int com_facebook_internet_permission_error_title = 2131165260;
			
			public const int com_facebook_like_button_liked = 2131165242;
			
			public const int com_facebook_like_button_not_liked = 2131165241;
			
			public const int com_facebook_loading = 2131165259;
			
			public const int com_facebook_loginview_cancel_action = 2131165248;
			
			public const int com_facebook_loginview_log_in_button = 2131165244;
			
			public const int com_facebook_loginview_log_out_action = 2131165247;
			
			public const int com_facebook_loginview_log_out_button = 2131165243;
			
			public const int com_facebook_loginview_logged_in_as = 2131165245;
			
			public const int com_facebook_loginview_logged_in_using_facebook = 2131165246;
			
			public const int com_facebook_logo_content_description = 2131165249;
			
			public const int com_facebook_nearby = 2131165258;
			
			public const int com_facebook_picker_done_button_text = 2131165256;
			
			public const int com_facebook_placepicker_subtitle_catetory_only_format = 2131165254;
			
			public const int com_facebook_placepicker_subtitle_format = 2131165253;
			
			public const int com_facebook_placepicker_subtitle_were_here_only_format = 2131165255;
			
			public const int com_facebook_requesterror_password_changed = 2131165264;
			
			public const int com_facebook_requesterror_permissions = 2131165266;
			
			public const int com_facebook_requesterror_reconnect = 2131165265;
			
			public const int com_facebook_requesterror_relogin = 2131165263;
			
			public const int com_facebook_requesterror_web_login = 2131165262;
			
			public const int com_facebook_tooltip_default = 2131165267;
			
			public const int com_facebook_usersettingsfragment_log_in_button = 2131165250;
			
			public const int com_facebook_usersettingsfragment_logged_in = 2131165251;
			
			public const int com_facebook_usersettingsfragment_not_logged_in = 2131165252;
			
			public const int common_google_play_services_enable_button = 2131165209;
			
			public const int common_google_play_services_enable_text = 2131165208;
			
			public const int common_google_play_services_enable_title = 2131165207;
			
			public const int common_google_play_services_install_button = 2131165206;
			
			public const int common_google_play_services_install_text_phone = 2131165204;
			
			public const int common_google_play_services_install_text_tablet = 2131165205;
			
			public const int common_google_play_services_install_title = 2131165203;
			
			public const int common_google_play_services_invalid_account_text = 2131165215;
			
			public const int common_google_play_services_invalid_account_title = 2131165214;
			
			public const int common_google_play_services_network_error_text = 2131165213;
			
			public const int common_google_play_services_network_error_title = 2131165212;
			
			public const int common_google_play_services_unknown_issue = 2131165216;
			
			public const int common_google_play_services_unsupported_date_text = 2131165219;
			
			public const int common_google_play_services_unsupported_text = 2131165218;
			
			public const int common_google_play_services_unsupported_title = 2131165217;
			
			public const int common_google_play_services_update_button = 2131165220;
			
			public const int common_google_play_services_update_text = 2131165211;
			
			public const int common_google_play_services_update_title = 2131165210;
			
			public const int common_signin_button_text = 2131165221;
			
			public const int common_signin_button_text_long = 2131165222;
			
			public const int connect_to_facebook = 2131165391;
			
			public const int connect_to_twitter = 2131165388;
			
			public const int connected_screen_status_text = 2131165238;
			
			public const int connection = 2131165340;
			
			public const int continue_text = 2131165300;
			
			public const int deny = 2131165304;
			
			public const int disabled = 2131165424;
			
			public const int done = 2131165295;
			
			public const int downloads_desc = 2131165351;
			
			public const int downloads_section_header = 2131165337;
			
			public const int email_sent = 2131165297;
			
			public const int empty = 2131165292;
			
			public const int enabled = 2131165423;
			
			public const int enter_email_prompt = 2131165310;
			
			public const int equalizer = 2131165421;
			
			public const int error = 2131165296;
			
			public const int example_email_address = 2131165309;
			
			public const int facebook_app_id = 2131165440;
			
			public const int facebook_dev_app_id = 2131165441;
			
			public const int favorites = 2131165271;
			
			public const int fb = 2131165442;
			
			public const int find_more_people = 2131165434;
			
			public const int first_name = 2131165315;
			
			public const int first_name_hint = 2131165316;
			
			public const int follow = 2131165432;
			
			public const int follow_users = 2131165417;
			
			public const int followers = 2131165302;
			
			public const int following = 2131165303;
			
			public const int free_radio_takeover_upgrade_subtitle = 2131165416;
			
			public const int gapless_playback = 2131165364;
			
			public const int gender_button = 2131165320;
			
			public const int go_back_to_free_stations = 2131165368;
			
			public const int go_online = 2131165360;
			
			public const int heavy_rotation = 2131165274;
			
			public const int help = 2131165394;
			
			public const int history = 2131165276;
			
			public const int home = 2131165325;
			
			public const int intro_view_already_have_account = 2131165374;
			
			public const int intro_view_dont_have_account = 2131165373;
			
			public const int intro_view_fb_signin = 2131165372;
			
			public const int intro_view_forgot_password = 2131165375;
			
			public const int intro_view_or = 2131165371;
			
			public const int intro_view_set_custom_storage = 2131165376;
			
			public const int intro_view_sign_in_all_caps = 2131165377;
			
			public const int intro_view_sign_in_email_or_username_hint = 2131165381;
			
			public const int intro_view_sign_in_sentence_cased_with_period = 2131165379;
			
			public const int intro_view_sign_up_all_caps = 2131165378;
			
			public const int intro_view_sign_up_sentence_cased_with_period = 2131165380;
			
			public const int intro_view_sign_up_your_email_hint = 2131165382;
			
			public const int intro_view_title_sign_in = 2131165369;
			
			public const int intro_view_title_sign_up = 2131165370;
			
			public const int introduction = 2131165282;
			
			public const int keep_listening = 2131165438;
			
			public const int keyboard_abc = 2131165236;
			
			public const int keyboard_abc_ru = 2131165237;
			
			public const int keyboard_done = 2131165230;
			
			public const int keyboard_go = 2131165231;
			
			public const int keyboard_next = 2131165232;
			
			public const int keyboard_ok = 2131165235;
			
			public const int keyboard_prev = 2131165233;
			
			public const int keyboard_search = 2131165234;
			
			public const int keyboard_space = 2131165229;
			
			public const int last_name = 2131165317;
			
			public const int last_name_hint = 2131165318;
			
			public const int list_footer_critics_review = 2131165406;
			
			public const int list_footer_playlists = 2131165405;
			
			public const int list_footer_plays = 2131165404;
			
			public const int list_unavailable = 2131165362;
			
			public const int loading = 2131165299;
			
			public const int login_in_progress = 2131165308;
			
			public const int menuitem_edit = 2131165327;
			
			public const int menuitem_player_list_toggle = 2131165333;
			
			public const int menuitem_privacy = 2131165328;
			
			public const int menuitem_reload = 2131165329;
			
			public const int menuitem_search = 2131165332;
			
			public const int menuitem_settings = 2131165330;
			
			public const int menuitem_storage = 2131165361;
			
			public const int menuitem_sync = 2131165331;
			
			public const int mr_media_route_button_content_description = 2131165186;
			
			public const int mr_media_route_chooser_searching = 2131165188;
			
			public const int mr_media_route_chooser_title = 2131165187;
			
			public const int mr_media_route_controller_disconnect = 2131165189;
			
			public const int mr_system_route_name = 2131165184;
			
			public const int mr_user_route_category_name = 2131165185;
			
			public const int never = 2131165345;
			
			public const int new_releases = 2131165277;
			
			public const int no_external_storage = 2131165307;
			
			public const int now_playing = 2131165301;
			
			public const int offline_quality = 2131165343;
			
			public const int or_enjoy_free_stations = 2131165367;
			
			public const int password = 2131165298;
			
			public const int password_hint = 2131165319;
			
			public const int play = 2131165426;
			
			public const int play_here_instead = 2131165409;
			
			public const int play_station = 2131165326;
			
			public const int playback_section_header = 2131165338;
			
			public const int playlists = 2131165272;
			
			public const int popular_everyone = 2131165427;
			
			public const int popular_following = 2131165428;
			
			public const int post_review = 2131165408;
			
			public const int post_to_facebook = 2131165390;
			
			public const int post_to_twitter = 2131165389;
			
			public const int privacy_policy = 2131165354;
			
			public const int queue = 2131165273;
			
			public const int selbevio = 2131165439;
			
			public const int recommendations = 2131165285;
			
			public const int recommended = 2131165284;
			
			public const int redeem_gift_card = 2131165355;
			
			public const int registration = 2131165288;
			
			public const int reset_downloads = 2131165348;
			
			public const int reset_downloads_desc = 2131165352;
			
			public const int retry = 2131165359;
			
			public const int save = 2131165323;
			
			public const int search_for_artist = 2131165436;
			
			public const int search_hint = 2131165357;
			
			public const int search_music = 2131165431;
			
			public const int search_result_list = 2131165280;
			
			public const int search_settings_description = 2131165358;
			
			public const int send_help_email = 2131165397;
			
			public const int settings_title = 2131165334;
			
			public const int share = 2131165393;
			
			public const int share_to_clipboard = 2131165387;
			
			public const int shuffle = 2131165306;
			
			public const int sign_in = 2131165286;
			
			public const int sign_out_of_this_account = 2131165356;
			
			public const int sign_up = 2131165287;
			
			public const int sign_up_edit_address = 2131165313;
			
			public const int sign_up_registration_title = 2131165314;
			
			public const int sign_up_verify_text = 2131165312;
			
			public const int sign_up_verify_title = 2131165311;
			
			public const int signup_email_check_email = 2131165386;
			
			public const int signup_email_confirmation_footer = 2131165385;
			
			public const int signup_email_confirmation_sent1 = 2131165383;
			
			public const int signup_email_confirmation_sent2 = 2131165384;
			
			public const int sleep_timer = 2131165363;
			
			public const int songs = 2131165270;
			
			public const int source = 2131165289;
			
			public const int spotlight_onboarding_heading = 2131165429;
			
			public const int spotlight_onboarding_suggested_artists = 2131165430;
			
			public const int starting_sync = 2131165324;
			
			public const int streaming_desc_line1 = 2131165349;
			
			public const int streaming_desc_line2 = 2131165350;
			
			public const int streaming_section_header = 2131165336;
			
			public const int submit_log = 2131165395;
			
			public const int subscribe = 2131165366;
			
			public const int swipe_to_refresh = 2131165425;
			
			public const int sync = 2131165293;
			
			public const int synced_playlists_empty_widget_label = 2131165400;
			
			public const int synced_playlists_widget_label = 2131165398;
			
			public const int synced_playlists_widget_title = 2131165399;
			
			public const int terms_of_service = 2131165353;
			
			public const int top_charts = 2131165278;
			
			public const int twitter = 2131165443;
			
			public const int unfollow = 2131165433;
			
			public const int upgrade = 2131165365;
			
			public const int upgrade_now = 2131165415;
			
			public const int user = 2131165290;
			
			public const int users_list = 2131165291;
			
			public const int virtualizer = 2131165422;
			
			public const int visit_help_center = 2131165396;
			
			public const int widget_intermediate = 2131165402;
			
			public const int widget_large = 2131165403;
			
			public const int widget_small = 2131165401;
			
			public const int wifi_and_cellular = 2131165344;
			
			public const int wifi_only = 2131165346;
			
			public const int wifi_quality = 2131165341;
			
			public const int write_review = 2131165407;
			
			public const int your_top_albums = 2131165437;
			
			public const int attrib_user_following = 2131166611;
			
			public const int attrib_user_to_follow = 2131166612;
			
			public const int editorial_artist_final_promo = 2131166613;
			
			public const int editorial_artist_final_promo_detail = 2131166614;
			
			public const int swipe_refresh_refreshing_text = 2131166615;
			
			public const int swipe_refresh_text = 2131166616;
			
			public const int upsell_button_title = 2131166617;
		}
	}
}
#pragma warning restore 1591
